/*
 * Sends one HTTP request described by a SendRequest and folds the reply or any exception into a
 * SendResponse. Send waits on SendAsync, which reports every failure as status 400.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace ResourceAPI.Entidades.Utils
{
	public class HttpComunication
	{
		public static SendResponse Send(SendRequest sendRequest)
		{
			// Runs SendAsync on the thread pool and blocks the caller on Result until the reply is
			// in.
			return Task.Run(() => SendAsync(sendRequest)).Result;			
		}

		public async static Task<SendResponse> SendAsync(SendRequest sendRequest)
		{
			var sendResponse = new SendResponse();
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sendRequest.Url);
				request.ContentType = sendRequest.ContentType;
				request.Method = sendRequest.Method;
				if (sendRequest.AccessToken != "") {
					request.Headers["Authorization"] = string.Format("Bearer {0}", sendRequest.AccessToken);
				}

				// Only these verbs get a body; for any other method Data is ignored.
				if (request.Method == "POST" || request.Method == "PUT")
				{
					using (StreamWriter streamWriter = new StreamWriter(await request.GetRequestStreamAsync()))
					{
						streamWriter.Write(sendRequest.Data);
						streamWriter.Flush();
						streamWriter.Dispose();
					}
				}

				var httpResponse = await request.GetResponseAsync();

				using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
				{
					sendResponse.Data = streamReader.ReadToEnd();
				}

				sendResponse.Message = ((HttpWebResponse)httpResponse).StatusDescription;
				sendResponse.StatusCode = (int)((HttpWebResponse)httpResponse).StatusCode;

			}
			catch (Exception ex) 
			{
				// HttpWebRequest raises error statuses as exceptions, so a server 404 or 500 also
				// ends here as 400.
				sendResponse.Data = "";
				sendResponse.StatusCode = 400;
				sendResponse.Message = ex.Message;
			}
			return sendResponse;
		}
	}
}
