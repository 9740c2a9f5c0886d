/*
 * Checks that Batch.StringToOperation turns each batch name into its own Operations value, and
 * that a name it does not match exactly yields OpNotSet.
 */
using BatchSpace;
using ThreadMessagesSpace;
using Xunit;

namespace S3Transfer.Tests
{
    public class FirstFilesTests
    {
        [Fact]
        public void BatchOperationNamesMapToOperations()
        {
            // Synch and S3Synch are different operations; the match is case-sensitive.
            Assert.Equal(Operations.OpSynchronisation, Batch.StringToOperation(Batch.Synch));
            Assert.Equal(Operations.OpSynch, Batch.StringToOperation(Batch.S3Synch));
            Assert.Equal(Operations.OpNotSet, Batch.StringToOperation("synch"));
        }
    }
}
