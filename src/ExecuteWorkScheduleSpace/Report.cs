
/*
 * Carries the result of one step: whether it succeeded, a key, an error type and number, and a
 * description.
 */
namespace ExecuteWorkScheduleSpace {
    public class Report {
        public bool    ok;
        public string  key;
        public int     errroType;
        public int     errorNo;
        public string  description;

        /// <summary>
        /// The default means success, with both error codes zero and empty key and description.
        /// </summary>
        public Report() : this (true, 0, 0, "", "") {
        }

        /// <summary>
        /// Stores each argument as given, without checks; key comes last, after description.
        /// </summary>
        public Report(bool ok, int errroType, int errorNo, string description, string key) {
            this.ok = ok;
            this.errorNo = errorNo;
            this.errroType = errroType;
            this.description = description;
            this.key = key;
        }
    }
}
