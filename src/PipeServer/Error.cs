/*
 * Declares two plain data holders: an answer string, and an error number with its message.
 */
namespace PipeServer
{

    class Answer
    {
        public string value;
    };

    class Error
    {
        public int errorNo;
        public string errorStr = "";
    };
}
