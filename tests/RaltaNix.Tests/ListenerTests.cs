/*
 * Tests the HTTP listener on port 8888 that the phone posts to, by sending requests and checking
 * the static App state they change. The fixture starts the listener once and is shared by every
 * class in the App collection. Those classes run one test at a time because they all touch App's
 * static fields.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RaltaNix.Network;
using Xunit;

namespace RaltaNix.Tests
{
    /// <summary>
    /// The listener binds port 8888 once for the run, as StartWindow does.
    /// </summary>
    public class ListenerFixture
    {
        public HttpClient Client { get; } = new HttpClient { BaseAddress = new System.Uri("http://localhost:8888/") };

        public ListenerFixture()
        {
            // Started without waiting on it, so the constructor can go on to poll the port.
            Task.Run(() => MobileDeviceListener.StartServer());
            // Up to 50 attempts 100 ms apart, about five seconds. Any HTTP answer ends the wait,
            // even a 404, because Wait throws AggregateException only when the request itself
            // fails. If nothing ever answers, the loop just ends and the tests fail on their own
            // requests.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    Client.GetAsync("ready").Wait();
                    return;
                }
                catch (System.AggregateException)
                {
                    Task.Delay(100).Wait();
                }
            }
        }
    }

    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<ListenerFixture>
    {
    }

    [Collection("App")]
    public class ListenerTests
    {
        private readonly HttpClient client;

        public ListenerTests(ListenerFixture fixture)
        {
            client = fixture.Client;
        }

        private Task<HttpResponseMessage> post(string path, string body)
        {
            return client.PostAsync(path, new StringContent(body, Encoding.UTF8, "application/json"));
        }

        [Fact]
        public async Task PairingStoresThePhonesAddressAndModel()
        {
            // Reset first, so the assertions below pass only if this request set the values.
            App.mobileDeviceIP = "";
            App.connectionEstablished = false;

            var response = await post("myInformation", "{\"ip\": \"localhost\", \"mobileDeviceName\": \"Pixel 7\"}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("localhost", App.mobileDeviceIP);
            Assert.Equal("Pixel 7", App.connectedDeviceModel);
            Assert.True(App.connectionEstablished);
        }

        [Fact]
        public async Task UpdateAssociatesFlipsTheFlagUnderTheNameEncryptVMListensFor()
        {
            // The flag is flipped rather than set, so the expected value depends on what it was
            // before the post; the event must name reloadAssociates in lowercase.
            bool before = App.associateChange.ReloadAssociates;
            string raised = null;
            App.associateChange.PropertyChanged += (sender, e) => raised = e.PropertyName;

            var response = await post("updateAssociates", "");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(!before, App.associateChange.ReloadAssociates);
            Assert.Equal("reloadAssociates", raised);
        }

        [Fact]
        public async Task FileTransferNoticeIsAccepted()
        {
            var response = await post("fileTransferSuccessful", "{\"fileName\": \"report.pdf\"}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        }

        [Fact]
        public async Task UnknownPathOrMethodAnswers404()
        {
            Assert.Equal(HttpStatusCode.NotFound, (await post("unknown", "{}")).StatusCode);
            // A GET to a route that exists for POST also gets 404, not 405.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("myInformation")).StatusCode);
        }

        [Fact]
        public async Task BodyThatIsNotJsonAnswers500WithTheException()
        {
            App.connectionEstablished = false;

            var response = await post("myInformation", "not json");

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            var exception = JObject.Parse(await response.Content.ReadAsStringAsync());
            // The 500 body is the exception serialized as JSON, and its ClassName field names the
            // parser's exception type; the failed parse must leave connectionEstablished false.
            Assert.Contains("JsonReaderException", (string)exception["ClassName"]);
            Assert.False(App.connectionEstablished);
        }

        [Fact]
        public async Task ListenerThatCannotBindPortReportsWhy()
        {
            // The fixture's listener already holds port 8888.
            await Assert.ThrowsAsync<HttpListenerException>(() => MobileDeviceListener.StartServer());
        }
    }
}
