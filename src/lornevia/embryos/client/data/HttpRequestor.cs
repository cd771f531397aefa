using lornevia.net.util.codecs;

namespace lornevia.embryos.client.data
{
	using lornevia.core;
	using lornevia.net.client;
	using lornevia.util;
	using lornevia.net.util;
	using lornevia.toolkit;
	using lornevia.data;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.embryos.client;
	
	using DateFormat=java.text.DateFormat;
	using SimpleDateFormat=java.text.SimpleDateFormat;
	using Locale=java.util.Locale;
	using URL=java.net.URL;
	using InnerAttribute = com.ms.vjsharp.cor.InnerAttribute;
	using JavaFlags = com.ms.vjsharp.cor.JavaFlagsAttribute;
	using JavaInterfaces = com.ms.vjsharp.cor.JavaInterfacesAttribute;
	using JavaInterface = com.ms.vjsharp.cor.JavaInterfaceAttribute;
	using JavaThrownExceptions = com.ms.vjsharp.cor.JavaThrownExceptionsAttribute;

	public class HttpRequestor:HttpServlet
	{
		private HttpGateway gateway;
		[JavaFlags(4)]
		public string version;
		private sbyte[] image;

		/// <summary>
		/// A servlet on the gateway's channel master that hands the requests it is sent on to the
		/// gateway; open(address) starts it listening.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public HttpRequestor(HttpGateway gateway):base(gateway.provider)
		{
			this.gateway = gateway;
			this.version = "/";
			// The answer to every request: a transparent 1x1 GIF, so that a page can pass a
			// request in the source of an image.
			this.image = new sbyte[]{71, 73, 70, 56, 57, 97, 1, 0, 1, 0, -128, 0, 0, 0, 0, 0, -1, -1, -1, 33, -7, 4, 1, 0, 0, 0, 0, 44, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 68, 1, 0, 59};
		}

		/// <summary>
		/// Runs on the postmaster. A request under the version path, e.g.
		/// "/?host=http://server&amp;uid=1.2.3", is passed on to the gateway with the path cut off;
		/// any other path is refused.
		/// </summary>
		public override void process(HttpServlet.Request request)
		{
			string uri = request.uri();
			if (uri == null || !uri.StartsWith(version))
			{
				request.error(uri);
				return;
			}
			gateway.request(uri.Substring(version.Length));
			request.respond("200 OK", "image/gif", image);
		}
	}
}
