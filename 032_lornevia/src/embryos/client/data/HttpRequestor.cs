using lornevia.net.util.codecs;

namespace lornevia.embryos.client.data
{
	using SocketFactory=lornevia.net.util.SocketFactory;
	using lornevia.data.@base;
	using lornevia.embryos.rsna;
	using lornevia.imaging.util;
	using lornevia.core;
	using lornevia.net.client;
	using lornevia.util;
	using lornevia.net.util;
	using lornevia.net.util.http;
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
	}
}
