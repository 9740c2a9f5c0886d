using System;
using System.Windows.Forms;
using WindowForms;
using Xunit;

namespace S3Transfer.Tests
{
    [Collection("MainWindow")]
    public class CloudFrontTests
    {
        private readonly MainWindowFixture w;

        public CloudFrontTests(MainWindowFixture fixture)
        {
            w = fixture;
            Properties.Settings.Default.CloudFrontHost = "127.0.0.1";
            // int.Parse throws when CLOUDFRONT_STANDIN_PORT is unset, which fails every test of
            // the class in its constructor.
            Properties.Settings.Default.CloudFrontPort = int.Parse(Environment.GetEnvironmentVariable("CLOUDFRONT_STANDIN_PORT"));
        }

        [Fact]
        public void RefusedSignatureReachesTheErrorLine()
        {
            FileSystemListView pane = Driver.Remote(w, "/$/");
            w.On(() => pane.SelectedIndices.Clear());
            string secret = OptionsSpace.Options.AwsSecretAccessKey;
            OptionsSpace.Options.AwsSecretAccessKey = "wrong";
            string status = null;
            try
            {
                Driver.Handler(w, "cloudFrontToolStripMenuItem_Click", f =>
                {
                    status = Driver.Find<Label>(f, "statusLabel").Text;
                    f.Close();
                });
            }
            finally
            {
                // The key is restored even when the handler fails, since the other tests of the
                // collection share the same options.
                OptionsSpace.Options.AwsSecretAccessKey = secret;
            }
            Assert.Contains("SignatureDoesNotMatch", status);
        }
    }
}
