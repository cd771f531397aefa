/*
 * Links a shared input Raster to the raster held by a host's imaging aspect whenever the bulk is
 * checked. required looks up the toolkit connection, binds the host to its aspect and, if it finds
 * a raster, attaches the input raster. It always returns false. The failure and disposed callbacks
 * do nothing.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit;
using lornevia.toolkit.imaging;

namespace lornevia.interop {
	[JavaInterfaces("2;lornevia/data/MemoryBulk+Supplier;lornevia/data/EncodedBulk;")]
	public class RasterSupplier : MemoryBulk.Supplier, EncodedBulk {
		private int exthan;
		/// <summary>
		/// Overwritten on each required call that finds an aspect, so it holds the latest host's
		/// raster.
		/// </summary>
		private Raster raster;
		private Raster input;

		public RasterSupplier(int exthan) {
			this.exthan = exthan;
		}

		public virtual bool required(MemoryBulk source, DataSet host, DataSet options) {
			bool required = false;

			ImagingContext context = (ImagingContext) source.context();
			ImagingConnection connection =
				(ImagingConnection) context.@get("#Toolkit");
			ImagingAspect imagingAspect = (ImagingAspect) context.bind(host);
			if (!(imagingAspect == null)) {
				raster = (Raster) imagingAspect.@get(1074598148);
				if (!(raster == null)) {
					// Created lazily and only once per supplier, then reused for every host.
					if (input == null) {
						input = new Raster(connection, exthan);
					}

					// This compares references, so setInput runs only when the raster is not
					// already linked to this supplier's input.
					if (!(raster.getInput() == input)) {
						raster.setInput(input);
						return required;
					}
				}
			}

			return required;
		}

		public virtual void failure(MemoryBulk source, DataSet host) {
		}

		public virtual void disposed(MemoryBulk source, DataSet host) {
		}

		public virtual string getTransferSyntax() {
			return "0.0.0.0.0.0.0";
		}

		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone() {
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override string ToString() {
			return ObjectImpl.jloToString(this);
		}
	}
}
