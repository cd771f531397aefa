using System;
using System.Globalization;
using System.Reflection;
using lornevia.toolkit.utility;

namespace lornevia.util
{
	public partial class ResourceManager {
		/**
		* Registers multiple resources from specified resource base name and assembly.
		*/
		public virtual void registerResources(String @base, Assembly assembly) {
			this.registerResourceBundle(@base, assembly);
		}
		
		/**
		* Releases the resources registered from specified resource base name and assembly.
		*/
		public virtual void releaseResources(String @base, Assembly assembly) {
			this.revokeResources(@base, assembly);
		}
		
		/**
		* Gets stream on the specified resource name using specified culture info: a string gives
		* its bytes, a pixmap its serialized form, an image its PNG encoding.
		*/
		public virtual java.io.InputStream getStream(String name, CultureInfo culture) {
			Object obj = this.getObject(name, culture);
			if (obj == null) {
				return null;
			}
			if (obj is java.io.InputStream) {
				return (java.io.InputStream) obj;
			}
			if (obj is String) {
				return ResourceManagerFactory.string2bytes((String) obj);
			}
			if (obj is Pixmap) {
				return ResourceManagerFactory.pixmap2bytes((Pixmap) obj);
			}
			byte[] bytes = null;
			if (obj is byte[]) {
				bytes = (byte[]) obj;
			}
			else if (obj is System.IO.Stream) {
				System.IO.MemoryStream copy = new System.IO.MemoryStream();
				((System.IO.Stream) obj).CopyTo(copy);
				bytes = copy.ToArray();
			}
			else if (obj is System.Drawing.Image) {
				System.IO.MemoryStream png = new System.IO.MemoryStream();
				((System.Drawing.Image) obj).Save(png, System.Drawing.Imaging.ImageFormat.Png);
				bytes = png.ToArray();
			}
			return (bytes == null) ? null : new java.io.ByteArrayInputStream((sbyte[]) (Array) bytes, 0, bytes.Length);
		}
		
		/**
		* Gets object of specified resource name using specified culture info; an image of a
		* resource bundle is handed out as a pixmap, made once per name.
		*/
		public virtual Object getObject(String name, CultureInfo culture) {
			if (((name == null) || ((name).Length == 0))) {
				return null;
			}
			if (pixMap.containsKey(name)) {
				return pixMap.get(name);
			}
			Object obj = this.getResource(name, culture);
			if (obj is System.Drawing.Image) {
				Pixmap pixmap = toPixmap(name, (System.Drawing.Image) obj);
				pixMap.put(name, pixmap);
				return pixmap;
			}
			return obj;
		}
		
		/**
		* Converts specified color to an int color (0xRRGGBB, alpha dropped).
		*/
		private int color2int(System.Drawing.Color color) {
			return color.ToArgb() & 0xffffff;
		}
		
		/**
		* Creates the resource of specified name and type: an image or a cursor read from the
		* named file or resource, a font from its name, a resource base of the calling assembly, or
		* the string itself.
		*/
		private Object createResource(String name, String type) {
			if (String.Equals(type, Type.STRING, StringComparison.OrdinalIgnoreCase)) {
				return name;
			}
			if (String.Equals(type, Type.FONT, StringComparison.OrdinalIgnoreCase)) {
				return new System.Drawing.FontConverter().ConvertFromInvariantString(name);
			}
			if (String.Equals(type, Type.RESOURCES, StringComparison.OrdinalIgnoreCase)) {
				System.Resources.ResourceManager resources = new System.Resources.ResourceManager(name, Assembly.GetCallingAssembly());
				rms.add(resources);
				return resources;
			}
			java.io.InputStream stream;
			try {
				stream = Preference.getInputStream(java.lang.Class.FromType(typeof(ResourceManager)), name);
			}
			catch (java.lang.Exception) {
				stream = null;
			}
			if (stream == null) {
				throw new java.util.MissingResourceException("Can't find resource " + name, java.lang.Class.FromType(typeof(ResourceManager)).getName(), name);
			}
			try {
				if (String.Equals(type, Type.CURSOR, StringComparison.OrdinalIgnoreCase)) {
					System.Windows.Forms.Cursor cursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(readAll(stream)));
					cursorMap.put(name, cursor);
					return cursor;
				}
				Object image = this.createImage(stream);
				((Pixmap) image).setName(name);
				return image;
			}
			finally {
				stream.close();
			}
		}
		
		/**
		* Creates a pixmap from the image in specified stream.
		*/
		private Object createImage(java.io.InputStream stream) {
			System.Drawing.Image image;
			try {
				image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(readAll(stream)));
			}
			catch (ArgumentException e) {
				throw new java.util.MissingResourceException(e.Message, java.lang.Class.FromType(typeof(ResourceManager)).getName(), "");
			}
			return toPixmap("", image);
		}
		
		private static byte[] readAll(java.io.InputStream stream) {
			java.io.ByteArrayOutputStream bytes = new java.io.ByteArrayOutputStream();
			sbyte[] buffer = new sbyte[4096];
			int n;
			while ((n = stream.read(buffer, 0, buffer.Length)) > 0) {
				bytes.write(buffer, 0, n);
			}
			return (byte[]) (Array) bytes.toByteArray();
		}
		
		/**
		* The pixmap of an image: one symbol per colour of its pixels, fully transparent pixels
		* taking the transparent colour, each symbol as many characters as the colour count needs.
		*/
		private static Pixmap toPixmap(String name, System.Drawing.Image image) {
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(image);
			java.util.HashMap symbols = new java.util.HashMap();
			java.util.ArrayList order = new java.util.ArrayList();
			for (int y = 0; y < bitmap.Height; y++) {
				for (int x = 0; x < bitmap.Width; x++) {
					String color = colorOf(bitmap.GetPixel(x, y));
					if (!symbols.containsKey(color)) {
						symbols.put(color, null);
						order.add(color);
					}
				}
			}
			// Printable characters from '#' on (94 - 2 of them) make the symbols.
			const int radix = 92;
			int depth = 1;
			for (int n = radix; n < order.size(); n *= radix) {
				depth++;
			}
			Pixmap pixmap = new Pixmap(bitmap.Width, bitmap.Height, depth);
			pixmap.setName(name);
			for (int i = 0; i < order.size(); i++) {
				System.Text.StringBuilder symbol = new System.Text.StringBuilder();
				for (int d = 0, v = i; d < depth; d++, v /= radix) {
					symbol.Append((char) ('#' + (v % radix)));
				}
				symbols.put(order.get(i), symbol.ToString());
				pixmap.addColor(symbol.ToString(), (String) order.get(i));
			}
			for (int y = 0; y < bitmap.Height; y++) {
				System.Text.StringBuilder line = new System.Text.StringBuilder();
				for (int x = 0; x < bitmap.Width; x++) {
					line.Append((String) symbols.get(colorOf(bitmap.GetPixel(x, y))));
				}
				pixmap.appendLine(line.ToString());
			}
			bitmap.Dispose();
			return pixmap;
		}
		
		private static String colorOf(System.Drawing.Color color) {
			return (color.A == 0) ? "-transparent-" : Pixmap.color2string(color.ToArgb());
		}
	}
}
