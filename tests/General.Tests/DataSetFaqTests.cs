/*
 * Tests DataSet's FAQ list: fetching from the fixture server's FAQ API, saving to the history file
 * and reloading it in a new instance, keyword narrowing, and UiLanguage from the UI culture.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;
using static General.Util;

namespace General.Tests
{
    [Collection("Server")]
    public class DataSetFaqTests
    {
        /// <summary>
        /// As the help desk's knowledge-base tab builds its query.
        /// </summary>
        private static string QueryFaq(string product_name, string lang, string keyword)
        {
            var apiRequest = new ApiRequest(null);
            // The anonymous type's member names become the JSON keys product_name, lang and
            // keyword that the server reads.
            apiRequest.AwsApiGatewayRequest.JsonData = JsonConvert.SerializeObject(new { product_name, lang, keyword });
            using (var reader = new StreamReader(apiRequest.GetPostResponse(product_name, lang, keyword).GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void FaqListIsFetchedCachedAndReadBack()
        {
            // Deleting the cached list first makes a new DataSet start empty.
            ServerFixture.DeleteSettingsFile(Constants.__FN_DAT_FAQ_HISTORY_LIST__);
            DataSet dataSet = new DataSet();
            Assert.Empty(dataSet.FaqLst);

            dataSet.GetFaqListFromServer(QueryFaq("common", "tw", ""), string.Empty);
            dataSet.SaveFaqLstToFile(dataSet.FaqLst.ToList());

            Assert.Equal(new[] { "如何更新驅動程式？", "如何校正電池？" }, dataSet.FaqLst.Select(x => x.Name));
            Assert.Equal("https://tw.vendor.example/faq/update-drivers", dataSet.FaqLst[0].Link);
            Assert.Equal(dataSet.FaqLst.Select(x => x.Link), new DataSet().FaqLst.Select(x => x.Link));
        }

        [Fact]
        public void KeywordNarrowsTheList()
        {
            DataSet dataSet = new DataSet();

            // The server is asked with an empty keyword and returns every us entry; the "battery"
            // filter is applied by GetFaqListFromServer itself.
            dataSet.GetFaqListFromServer(QueryFaq("Model A15", "us", ""), "battery");

            Assert.Equal(new[] { "https://www.vendor.example/faq/battery-calibration" }, dataSet.FaqLst.Select(x => x.Link));
        }

        [Theory]
        [InlineData("zh-TW", "tw")]
        [InlineData("en", "en")]
        public void UiLanguageIsTheRegionOfTheCulture(string culture, string expected)
        {
            // A specific culture gives its lowercased region, a neutral one its language.
            Assert.Equal(expected, ServerFixture.InUICulture(culture, () => new DataSet().UiLanguage));
        }
    }
}
