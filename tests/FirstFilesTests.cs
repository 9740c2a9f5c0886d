using System.Collections.Generic;
using BatchSpace;
using DBSqlSpace;
using PipeServer;
using ThreadMessagesSpace;
using Xunit;

namespace S3Transfer.Tests
{
    public class FirstFilesTests
    {
        [Fact]
        public void PipeCommandWordsMapToCommandsAndTheRestToError()
        {
            Assert.Equal(CommandEnum.Command.cmdMkDir, CommandEnum.StringToCommand("S3MkDir"));
            Assert.Equal(CommandEnum.Command.cmdError, CommandEnum.StringToCommand("s3mkdir"));
            Assert.Equal(CommandEnum.Command.cmdError, CommandEnum.StringToCommand(null));
        }

        [Fact]
        public void BatchOperationNamesMapToOperations()
        {
            Assert.Equal(Operations.OpSynchronisation, Batch.StringToOperation(Batch.Synch));
            Assert.Equal(Operations.OpRemoteToLocal, Batch.StringToOperation(Batch.RemoteToLocal));
            Assert.Equal(Operations.OpLocalToRemote, Batch.StringToOperation(Batch.LocalToRemote));
            Assert.Equal(Operations.OpCopy, Batch.StringToOperation(Batch.Copy));
            Assert.Equal(Operations.OpMove, Batch.StringToOperation(Batch.Move));
            Assert.Equal(Operations.OpSynch, Batch.StringToOperation(Batch.S3Synch));
            Assert.Equal(Operations.OpNotSet, Batch.StringToOperation("Delete"));
        }

        [Fact]
        public void SqlBuilderEscapesQuotesInValues()
        {
            var sb = new sqlbuilder();
            string update = sb.updateStrings("files", new List<NameValue> { new NameValue("name", "a'b") });
            Assert.Equal("update files set name = 'a''b' ", update);
            Assert.Equal("insert into batches values ('it''s',null );", sb.insertStrings("batches", new[] { "it's", "null" }));
            Assert.Equal("insert into files values (1,'a' );", sb.insertIntsStr("files", new[] { 1 }, new[] { "a" }));
        }
    }
}
