/*
 * Runs a small HTTP server on port 8888 that lets a phone report its details and send signals, and
 * stores the results in static App fields. An endless loop awaits one request at a time. The path
 * and method pick a branch, which reads the JSON body and updates shared App state. Unmatched
 * routes get 404. Any exception during handling gets 500, with the exception serialized as the
 * JSON body.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace RaltaNix.Network
{
    class MobileDeviceListener
    {
        /// <summary>
        /// The returned task never completes normally, because the loop has no exit; only an
        /// exception from Start or GetContextAsync, both outside the try, ends it.
        /// </summary>
        public static async Task StartServer()
        {
            var listener = new HttpListener();
            // The wildcard host accepts requests on port 8888 whatever host name or address they
            // were sent to.
            listener.Prefixes.Add("http://*:8888/");

            // Without the port no phone can pair, so a failure is left to reach the caller.
            listener.Start();

            while (true)
            {
                // Requests are awaited and handled one after another, so a slow body read delays
                // the next client.
                var context = await listener.GetContextAsync();

                // Disposing the response sends the status chosen below and closes the connection,
                // including after the catch has written an error body.
                using (var response = context.Response)
                {
                    try
                    {
                        // Stays false unless a route and method match, which yields 404 for
                        // everything else.
                        var isValidPath = false;
                        var path = context.Request.Url.AbsolutePath;

                        if (path == "/myInformation" && context.Request.HttpMethod == "POST")
                        {
                            var httpRequest = context.Request;
                            var request = "";

                            using (var body = new StreamReader(httpRequest.InputStream, httpRequest.ContentEncoding))
                            {
                                request = body.ReadToEnd();
                            }

                            // Malformed JSON throws here and ends in the 500 branch.
                            var requestData = (dynamic)JObject.Parse(request);
                            App.mobileDeviceIP = requestData.ip;
                            App.connectedDeviceModel = requestData.mobileDeviceName;
                            // Set only after the address and device name are stored.
                            App.connectionEstablished = true;
                            response.StatusCode = 200;
                            isValidPath = true;
                        }

                        
                        //Will signal to the server that the file has been successfully transferred.
                        else if (path == "/fileTransferSuccessful" && context.Request.HttpMethod == "POST")
                        {
                            var httpRequest = context.Request;
                            var request = "";

                            using (var body = new StreamReader(httpRequest.InputStream, httpRequest.ContentEncoding))
                            {
                                request = body.ReadToEnd();
                            }

                            var requestData = (dynamic)JObject.Parse(request);
                            string fileName = requestData.fileName;
                            response.StatusCode = 200;
                            isValidPath = true;
                        }

                        //Will signal to the server to reload the associates.
                        else if (path == "/updateAssociates" && context.Request.HttpMethod == "POST")
                        {
                            var httpRequest = context.Request;
                            var request = "";

                            using (var body = new StreamReader(httpRequest.InputStream, httpRequest.ContentEncoding))
                            {
                                request = body.ReadToEnd();
                            }

                            // Flips the flag instead of setting it, so every call is a change. For
                            // example, false becomes true, and a second call turns it back to
                            // false.
                            App.associateChange.ReloadAssociates = !App.associateChange.ReloadAssociates;
                            response.StatusCode = 200;
                            isValidPath = true;
                        }


                        if (!isValidPath)
                        {
                            response.StatusCode = 404;
                        }
                    }
                    catch (Exception exception)
                    {
                        response.StatusCode = 500;
                        response.ContentType = "application/json";

                        var exceptionError = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(exception));
                        // The length is set before writing, as HttpListener needs it before the
                        // body is sent.
                        response.ContentLength64 = exceptionError.Length;
                        response
                            .OutputStream.Write(exceptionError, 0, exceptionError.Length);

                        Console.WriteLine(exception.Message);
                    }
                }
            }
        }
    }
}
