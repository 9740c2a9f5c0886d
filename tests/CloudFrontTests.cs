using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using S3Transfer.Forms;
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
            Properties.Settings.Default.CloudFrontPort = int.Parse(Environment.GetEnvironmentVariable("CLOUDFRONT_STANDIN_PORT"));
        }

        private CloudFront Open(string bucket, params string[] buckets)
        {
            return w.On(() =>
            {
                CloudFront cf = new CloudFront(w.Form.Tc.AEWS[0]) { Bucket = bucket, Buckets = new List<string>(buckets) };
                cf.Show();
                return cf;
            });
        }

        private string[][] Rows(CloudFront cf)
        {
            return w.On(() => ((ListView)cf.Controls.Find("distributionList", true)[0]).Items.Cast<ListViewItem>()
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray());
        }

        [Fact]
        public void DistributionCreatedForABucketIsListedWithItsDomainNameApartFromAnotherBuckets()
        {
            string one = "cf-one-" + DateTime.Now.Ticks, two = "cf-two-" + DateTime.Now.Ticks;
            CloudFront cf = Open(one, one, two);
            w.On(() => ((Button)cf.Controls.Find("createButton", true)[0]).PerformClick());
            string[] row = Assert.Single(Rows(cf));
            Assert.Equal(one, row[1]);
            Assert.EndsWith(".cloudfront.net", row[2]);
            Assert.Equal("true", row[3]);
            w.On(() => { ((ListView)cf.Controls.Find("distributionList", true)[0]).Items[0].Selected = true; ((Button)cf.Controls.Find("enableButton", true)[0]).PerformClick(); });
            Assert.Equal("false", Rows(cf)[0][3]);

            w.On(() => { ((ComboBox)cf.Controls.Find("bucketBox", true)[0]).SelectedItem = two; ((Button)cf.Controls.Find("createButton", true)[0]).PerformClick(); cf.Close(); });
            CloudFront onlyTwo = Open(two, two);
            string[] other = Assert.Single(Rows(onlyTwo));
            Assert.Equal(two, other[1]);
            Assert.NotEqual(row[2], other[2]);
            w.On(() => onlyTwo.Close());
        }

        [Fact]
        public void RefusedSignatureReachesTheErrorLine()
        {
            string secret = OptionsSpace.Options.AwsSecretAccessKey;
            OptionsSpace.Options.AwsSecretAccessKey = "wrong";
            try
            {
                CloudFront cf = Open("any", "any");
                Assert.Contains("SignatureDoesNotMatch", w.On(() => cf.Controls.Find("statusLabel", true)[0].Text));
                w.On(() => cf.Close());
            }
            finally
            {
                OptionsSpace.Options.AwsSecretAccessKey = secret;
            }
        }
    }
}
