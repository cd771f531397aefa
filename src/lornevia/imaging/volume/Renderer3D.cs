/*
 * Connects a 3D volume renderer to a port-based data graph and keeps each rendered image's
 * per-series state in step with what is wired to it. The MODEL port carries one model DataSet,
 * which ModelPortListener hands to a ModelActivationSet built over the RENDER port. Each activated
 * site's image is then completed from the render template and watched by an ActiveImageSentry, and
 * its presentation is filled. Each series listed under the image's render3D entry gets a data view
 * from the INPUT pin, or a source file name from the SOURCE pin, whose name equals the series
 * instance. Later pin and attribute events re-run that per-series wiring through the listener
 * classes, while the nested classes hold data tags, aspect indexes and listener contracts.
 */
namespace lornevia.imaging.volume
{
	using System;
	using System.ComponentModel;
	using com.ms.vjsharp.lang;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.data.dicom;
	using lornevia.util;
	using java.util;
	
	/// <summary>
	/// Portal whose ports follow CONFORMANCE. The constructor attaches one listener per port, and
	/// the activation set links the model to every site on the RENDER port.
	/// </summary>
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Actor;")]
	public class Renderer3D:PortalImpl, Actor
	{
		/// <summary>
		/// Key for every aspects(...) lookup in this class. If the constructor receives null, it is
		/// the object bound to #VolumeContext, and it is never reassigned afterwards.
		/// </summary>
		private readonly ContextAspectFactory contextFactory;
		/// <summary>
		/// The four port names below are passed to port(...) and are also the names given to the
		/// Port.Definition entries in CONFORMANCE.
		/// </summary>
		public const string MODEL = "#ModelPort";
		public const string INPUT = "#InputPort";
		public const string SOURCE = "#SourcePort";
		public const string RENDER = "#RenderPort";
		public static readonly Port.Definition[] CONFORMANCE;
		/// <summary>
		/// Activation set over the RENDER port. ModelPortListener swaps its data set when a model
		/// is connected or disconnected, and its iterator yields the sites that the input and
		/// source listeners update.
		/// </summary>
		private readonly ActivationSet model;
		private readonly Portal.Listener modelPortSink;
		private readonly Portal.Listener inputPortSink;
		private readonly Portal.Listener sourcePortSink;
		private readonly Portal.Listener renderPortSink;
		/// <summary>
		/// A single listener instance shared by the sentries of all activated images. It is added
		/// in activate and removed in deactivate.
		/// </summary>
		private readonly StateChangeListener activeImageSink;
		/// <summary>
		/// Built once by the static constructor. Model.template hands out copies, so changes made
		/// by callers never reach this instance.
		/// </summary>
		private static readonly DataSet _templateModel;
		
		[com.ms.vjsharp.cor.JavaFlags(8)]
		public static Logger logger()
		{
			return Logger.getLogger("lornevia.imaging.volume");
		}// logger
		static Renderer3D()
		{
			// The template starts from the infospace's null data set. Tags 1074221066 and
			// 1074221067 are the same values as Model.Activation.pin and Model.Activation.point,
			// so a fresh model names #InputPort as its activation pin and 0 as its point.
			DataSet tmp = null;
			{
				
				tmp = new DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
				tmp.define(1074221064, lornevia.data.model.TypeCode.String);
				tmp.define(1074221066, lornevia.data.model.TypeCode.String, 1);
				tmp.set(1074221065, "volume:Volume");
				tmp.set(1074221066, "#InputPort");
				tmp.set(1074221067, 0);
			}
			_templateModel = tmp;
			// MODEL takes at most one pin, while INPUT, SOURCE and RENDER accept any number (an MPR
			// generator renders its plan and its output on two render pins). The model pin is
			// unnamed; input, source and render pins are found by name (a series' instance, an
			// activation's pin).
			CONFORMANCE = new Port.Definition[]{new Port.Definition(MODEL, true, 1, Port.Definition.Anything), new Port.Definition(INPUT, false, Port.Definition.Unlimited, Port.Definition.Anything), new Port.Definition(SOURCE, false, Port.Definition.Unlimited, Port.Definition.Anything), new Port.Definition(RENDER, false, Port.Definition.Unlimited, Port.Definition.Anything)};
		}
		/// <summary>
		/// Passing null makes the main constructor fall back to the context bound to
		/// #VolumeContext.
		/// </summary>
		public Renderer3D():this((ContextAspectFactory) null)
		{
		}// Renderer3D
		
		/// <summary>
		/// The bound object is cast to ContextAspectFactory, so a name bound to another type fails
		/// with a cast exception here. A null result also falls back to #VolumeContext.
		/// </summary>
		public Renderer3D(string context):this((ContextAspectFactory) ContextBroker.bindToObject(context))
		{
		}// Renderer3D
		
		/// <summary>
		/// The activation set and all sinks are created first, and contextFactory is assigned
		/// before any listener is attached. Every listener reads renderer.contextFactory when a pin
		/// event arrives, so this order matters.
		/// </summary>
		public Renderer3D(ContextAspectFactory context):base(CONFORMANCE)
		{
			model = new ModelActivationSet(this, port(RENDER));
			modelPortSink = new ModelPortListener(this);
			inputPortSink = new InputPortListener(this);
			sourcePortSink = new SourcePortListener(this);
			renderPortSink = new RenderPortListener(this);
			activeImageSink = new ActiveImageListener(this);
			if (context == null)
			{
				context = (ContextAspectFactory) ContextBroker.bindToObject("#VolumeContext");
			}
			contextFactory = context;
			
			port(MODEL).addListener(modelPortSink);
			port(INPUT).addListener(inputPortSink);
			port(SOURCE).addListener(sourcePortSink);
			port(RENDER).addListener(renderPortSink);
		}
		
		public virtual Context context()
		{
			return contextFactory;
		}
		
		/// <summary>
		/// Returns the wire of the first MODEL pin, cast to DataSet, or null when the port has no
		/// pins.
		/// </summary>
		public virtual DataSet getModel()
		{
			DataSet result;
			if (port(MODEL).count() > 0)
			{
				result = (DataSet) port(MODEL).pin(0).wire();
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		/// <summary>
		/// Identity comparison: setting the current model again returns without firing any pin
		/// events. Otherwise the old model is disconnected before the new one is connected, so
		/// ModelPortListener runs disconnected and then connected, and the activation set ends on
		/// the new model. Passing null only disconnects.
		/// </summary>
		public virtual void  setModel(DataSet model)
		{
			DataSet m = getModel();
			if (m == model)
			{
				return ;
			}
			if (m != null)
			{
				port(MODEL).disconnect(m);
			}
			if (model != null)
			{
				port(MODEL).connect(model);
			}
		}
		
		/// <summary>
		/// Binds #VolumeContext on every call and delegates to the two-argument overload.
		/// </summary>
		public static DataSet series(DataSet dataSet)
		{
			return series(dataSet, (ContextAspectFactory) ContextBroker.bindToObject("#VolumeContext"));
		}
		
		/// <summary>
		/// Returns the host DataSet of the Series reached through the data set's imaging aspect.
		/// The result is null when either argument is null, when no aspect is found, or when the
		/// aspect has no series. The cast to ImagingAspect3D throws if seek returns another aspect
		/// type.
		/// </summary>
		public static DataSet series(DataSet dataSet, ContextAspectFactory volumeContext)
		{
			DataSet result;
			if (dataSet != null && volumeContext != null)
			{
				ImagingAspect3D iai3d = (ImagingAspect3D) ImagingAspect.seek(dataSet, volumeContext);
				if (iai3d != null)
				{
					Series s = iai3d.series();
					if (s != null)
					{
						result = s.host();
						return result;
					}
				}
			}
			result = null;
			return result;
		}
		
		/// <summary>
		/// Rejects any non-null data set not named volume:Series, and returns null for a null one.
		/// A series with no aspect map in #VolumeContext throws, and a series without a pixel
		/// rescale at aspect index 6 (RenderContext.Series.pixelRescale) yields null.
		/// </summary>
		public static DataSet modalityGLFromSeries(DataSet series)
		{
			if (series != null && !(StringImpl.equals("volume:Series", series.name())))
			{
				throw new java.lang.IllegalStateException("DataSet is not a series");
			}
			DataSet result;
			if (series == null)
			{
				result = null;
			}
			else
			{
				Context context = (Context) ContextBroker.bindToObject("#VolumeContext");
				if (series.aspects(context) == null)
				{
					throw new java.lang.IllegalStateException("series is not being rendered");
				}
				PixelRescale glModality = (PixelRescale) series.aspects(context).get(6);  // volume.Series.pixelRescale
				if (glModality == null)
				{
					result = null;
				}
				else
				{
					result = glModality.modalityGL();
				}
			}
			return result;
		}
		
		/// <summary>
		/// For every series under the image's first render3D entry, the pin name is the series
		/// instance string, or "0" when absent. A SOURCE wire takes precedence. When one exists, it
		/// is stored at index 19 (sourceFilename) and index 1 (dataView) is removed. Otherwise the
		/// INPUT wire of the same name, or null, goes to index 1.
		/// </summary>
		private void  connect(DataSet image)
		{
			if (image == null)
			{
				return ;
			}
			
			DataSet inputs = image.getDataSetAt(Render.render3D, 0);
			if (inputs == null)
			{
				return ;
			}
			if (!inputs.contains(Render.Render3D.series))
			{
				return ;
			}
			// The series list is copied to an array, so the loop below walks a fixed snapshot.
			DataSet[] seriesList = (DataSet[]) inputs.get(Render.Render3D.series).toArray();
			for (int i = 0; i < seriesList.Length; ++i)
			{
				string pinName = seriesList[i].getStringAt(Render.Series.instance, 0, "0");  // volume.Series.seriesInstance
				string seriesView = null;
				if (this.port(SOURCE).pin(pinName) != null)
					seriesView = (string) port(SOURCE).pin(pinName).wire();
				// Reference comparison. The aspect is written only when the stored object is a
				// different instance, so calling again with unchanged pins leaves the entries
				// untouched.
				if (seriesList[i].aspects(contextFactory).get(19) != (System.Object) seriesView)  // volume.Series.sourceFilename
					seriesList[i].aspects(contextFactory).set(19, seriesView);  // volume.Series.sourceFilename
				// Example: a series with instance "0" and no SOURCE pin named "0" gets the view
				// from INPUT pin "0". If that pin is missing too, null is stored.
				if (seriesView == null)
				{
					DataView seriesData = null;
					if (port(INPUT).pin(pinName) != null)
						seriesData = (DataView) port(INPUT).pin(pinName).wire();
					if (seriesList[i].aspects(contextFactory).get(1) != (System.Object) seriesData)  // volume.Series.dataView
						seriesList[i].aspects(contextFactory).set(1, seriesData);  // volume.Series.dataView
				}
				else
				{
					seriesList[i].aspects(contextFactory).remove(1);  // volume.Series.dataView
				}
			}
		}
		
		/// <summary>
		/// Clears both dataView (1) and sourceFilename (19) for every listed series, without
		/// looking at any pin.
		/// </summary>
		private void  disconnect(DataSet image)
		{
			if (image == null)
			{
				return ;
			}
			
			DataSet inputs = image.getDataSetAt(Render.render3D, 0, null);
			if (inputs == null)
			{
				return ;
			}
			if (!inputs.contains(Render.Render3D.series))
			{
				return ;
			}
			DataSet[] seriesList = (DataSet[]) inputs.get(Render.Render3D.series).toArray();
			for (int i = 0; i < seriesList.Length; ++i)
			{
				seriesList[i].aspects(contextFactory).remove(1);  // volume.Series.dataView
				seriesList[i].aspects(contextFactory).remove(19);  // volume.Series.sourceFilename
			}
		}
		
		private void  connectInput(DataSet image)
		{
			connectInput(image, null);
		}
		
		private void  disconnectInput(DataSet image)
		{
			disconnectInput(image, null);
		}
		
		/// <summary>
		/// With a pin, only series whose instance equals the pin's name are updated, from that
		/// pin's wire. With null, every series is updated from the INPUT pin of its own name, and
		/// null is stored when no such pin exists. Unlike connect, SOURCE pins are not consulted
		/// here.
		/// </summary>
		private void  connectInput(DataSet image, Pin pin)
		{
			if (image == null)
			{
				return ;
			}
			
			DataSet inputs = image.getDataSetAt(Render.render3D, 0);
			if (inputs == null)
			{
				return ;
			}
			if (!inputs.contains(Render.Render3D.series))
			{
				return ;
			}
			DataSet[] seriesList = (DataSet[]) inputs.get(Render.Render3D.series).toArray();
			for (int i = 0; i < seriesList.Length; ++i)
			{
				string pinName = seriesList[i].getStringAt(Render.Series.instance, 0, "0");  // volume.Series.seriesInstance
				if (pin != null && !(StringImpl.equals(pin.name(), pinName)))
				{
					continue;
				}
				DataView seriesData = null;
				if (pin != null)
					seriesData = (DataView) pin.wire();
				else if (port(INPUT).pin(pinName) != null)
					seriesData = (DataView) port(INPUT).pin(pinName).wire();
				if (seriesList[i].aspects(contextFactory).get(1) != (System.Object) seriesData)  // volume.Series.dataView
					seriesList[i].aspects(contextFactory).set(1, seriesData);  // volume.Series.dataView
			}
		}
		
		/// <summary>
		/// Removes index 1 (dataView) for the series matching the pin's name, or for every series
		/// when the pin is null. Index 19 is not touched.
		/// </summary>
		private void  disconnectInput(DataSet image, Pin pin)
		{
			if (image == null)
			{
				return ;
			}
			
			DataSet inputs = image.getDataSetAt(Render.render3D, 0, null);
			if (inputs == null)
			{
				return ;
			}
			if (!inputs.contains(Render.Render3D.series))
			{
				return ;
			}
			DataSet[] seriesList = (DataSet[]) inputs.get(Render.Render3D.series).toArray();
			for (int i = 0; i < seriesList.Length; ++i)
			{
				string pinName = seriesList[i].getStringAt(Render.Series.instance, 0, "0");  // volume.Series.seriesInstance
				if (pin != null && !(StringImpl.equals(pin.name(), pinName)))
				{
					continue;
				}
				seriesList[i].aspects(contextFactory).remove(1);  // volume.Series.dataView
			}
		}
		
		/// <summary>
		/// Returns the dataView aspect of the first series that matches the pin name; with a null
		/// pin this is the first series in the list. Returns null when the image, its render3D
		/// entry or its series list is missing.
		/// </summary>
		private lornevia.data.DataView getInputView(DataSet image, Pin pin)
		{
			if (image == null)
			{
				return null;
			}
			DataSet inputs = image.getDataSetAt(Render.render3D, 0, null);
			if (inputs == null)
			{
				return null;
			}
			if (!inputs.contains(Render.Render3D.series))
			{
				return null;
			}
			DataSet[] seriesList = (DataSet[]) inputs.get(Render.Render3D.series).toArray();
			for (int i = 0; i < seriesList.Length; ++i)
			{
				string pinName = seriesList[i].getStringAt(Render.Series.instance, 0, "0");  // volume.Series.seriesInstance
				if (pin != null && !(StringImpl.equals(pin.name(), pinName)))
				{
					continue;
				}
				DataView seriesData = (DataView) seriesList[i].aspects(contextFactory).get(1);  // volume.Series.dataView
				return seriesData;
			}
			return null;
		}
		
		private void  connectSource(DataSet image)
		{
			connectSource(image, null);
		}
		
		private void  disconnectSource(DataSet image)
		{
			disconnectSource(image, null);
		}
		
		/// <summary>
		/// Mirror of connectInput for SOURCE pins. It writes the pin's wire, cast to string, to
		/// index 19 (sourceFilename) and leaves index 1 as it is.
		/// </summary>
		private void  connectSource(DataSet image, Pin pin)
		{
			if (image == null)
			{
				return ;
			}
			
			DataSet inputs = image.getDataSetAt(Render.render3D, 0);
			if (inputs == null)
			{
				return ;
			}
			if (!inputs.contains(Render.Render3D.series))
			{
				return ;
			}
			DataSet[] seriesList = (DataSet[]) inputs.get(Render.Render3D.series).toArray();
			for (int i = 0; i < seriesList.Length; ++i)
			{
				string pinName = seriesList[i].getStringAt(Render.Series.instance, 0, "0");  // volume.Series.seriesInstance
				if (pin != null && !(StringImpl.equals(pin.name(), pinName)))
				{
					continue;
				}
				string seriesView = null;
				if (pin != null)
					seriesView = (string) pin.wire();
				else if (this.port(SOURCE).pin(pinName) != null)
					seriesView = (string) port(SOURCE).pin(pinName).wire();
				if (seriesList[i].aspects(contextFactory).get(19) != (System.Object) seriesView)  // volume.Series.sourceFilename
					seriesList[i].aspects(contextFactory).set(19, seriesView);  // volume.Series.sourceFilename
			}
		}
		
		/// <summary>
		/// Removes index 19 for the series matching the pin's name, or for all series when the pin
		/// is null.
		/// </summary>
		private void  disconnectSource(DataSet image, Pin pin)
		{
			if (image == null)
			{
				return ;
			}
			
			DataSet inputs = image.getDataSetAt(Render.render3D, 0, null);
			if (inputs == null)
			{
				return ;
			}
			if (!inputs.contains(Render.Render3D.series))
			{
				return ;
			}
			DataSet[] seriesList = (DataSet[]) inputs.get(Render.Render3D.series).toArray();
			for (int i = 0; i < seriesList.Length; ++i)
			{
				string pinName = seriesList[i].getStringAt(Render.Series.instance, 0, "0");  // volume.Series.seriesInstance
				if (pin != null && !(StringImpl.equals(pin.name(), pinName)))
				{
					continue;
				}
				seriesList[i].aspects(contextFactory).remove(19);  // volume.Series.sourceFilename
			}
		}
		
		/// <summary>
		/// Same selection rule as getInputView, but returns the stored source file name.
		/// </summary>
		private string getSourceView(DataSet image, Pin pin)
		{
			if (image == null)
			{
				return null;
			}
			DataSet inputs = image.getDataSetAt(Render.render3D, 0, null);
			if (inputs == null)
			{
				return null;
			}
			if (!inputs.contains(Render.Render3D.series))
			{
				return null;
			}
			DataSet[] seriesList = (DataSet[]) inputs.get(Render.Render3D.series).toArray();
			for (int i = 0; i < seriesList.Length; ++i)
			{
				string pinName = seriesList[i].getStringAt(Render.Series.instance, 0, "0");  // volume.Series.seriesInstance
				if (pin != null && !(StringImpl.equals(pin.name(), pinName)))
				{
					continue;
				}
				// volume.Series.sourceFilename
				return (string) seriesList[i].aspects(contextFactory).get(19);
			}
			return null;
		}
		
		public virtual void  saveVolumeData(string filename)
		{
		}
		
		/// <summary>
		/// Resolves the image under the given point through the view and rescales that image's
		/// presentation. A null view does nothing.
		/// </summary>
		public virtual void  scaleGLTrafos(DataView renderView, DataPoint point)
		{
			if (renderView == null)
			{
				return ;
			}
			
			scaleGLTrafos(renderView, renderView.image(point));
		}
		
		/// <summary>
		/// Builds a fresh PresentationState, copies the series' modality transform from its pixel
		/// rescale into it, and passes bits stored and signedness to GreyLevel.scaleGLTrafos.
		/// Nothing happens without a presentation for the image or without a pixel rescale at index
		/// 6.
		/// </summary>
		private void  scaleGLTrafos(DataView data, DataNode outputImage)
		{
			if (data == null)
			{
				return ;
			}
			DataNode outputPresentation = data.presentation(outputImage);
			if (outputPresentation == null)
			{
				return ;
			}
			DataNode presentation = ((DataNode) ContextBroker.infospace().createDataSet(Dicom.PresentationState));
			DataSet series = Renderer3D.series(outputImage, contextFactory);
			if (series != null && series.contains(contextFactory, 6))  // volume.Series.pixelRescale
			{
				PixelRescale glRescale = (PixelRescale) series.aspects(contextFactory).get(6);  // volume.Series.pixelRescale
				presentation.set(536940648, glRescale.modalityGL());
				// Only the first element of each int array is used. Example: bitsStored {12} and
				// pixelRepresentation {1} give scaleGLTrafos(12, true, ...), while a
				// representation of {0} gives unsigned.
				int signalSaturation = ((int[]) series.aspects(contextFactory).get(9))[0];  // volume.Series.bitsStored
				bool isSigned = ((int[]) series.aspects(contextFactory).get(10))[0] != 0;  // volume.Series.pixelRepresentation
				// A bitsStored of 0 stops here, after the transform has been set on the local
				// presentation but before any scaling.
				if (signalSaturation == 0)
				{
					return ;
				}
				GreyLevel.scaleGLTrafos(signalSaturation, isSigned, presentation, outputImage, outputPresentation);
			}
		}
		
		/// <summary>
		/// Supplies a fallback value for a rendering tag from the series' modality range. The min
		/// and max are read before the switch, whatever tag is asked for. A null series gives null,
		/// and any tag not listed throws IllegalArgumentException.
		/// </summary>
		public static object defaultValue(DataSet dataSet, int tag, ContextAspectFactory volumeContext)
		{
			DataSet series = Renderer3D.series(dataSet, volumeContext);
			if (series == null)
			{
				return null;
			}
			
			int minDensityValue = ((int[]) series.aspects(volumeContext).get(12))[0];  // volume.Series.minModalityValue
			int maxDensityValue = ((int[]) series.aspects(volumeContext).get(13))[0];  // volume.Series.maxModalityValue
			switch (tag)
			{
				
				// Background density is the modality value of the lowest stored value, taken from
				// the PixelRescale of the Volume bound to the data set. The result is null if
				// there is no volume, no series or no rescale.
				case Render.Volume.renderBackground: 
					int[] densityRange = null;
					Volume vol = (Volume) volumeContext.bind(dataSet);
					if (vol != null && vol.series() != null)
					{
						PixelRescale pr = vol.series().pixelRescale();
						if (pr != null)
						{
							densityRange = new int[]{pr.modalityFromStored(pr.minStoredValue())};
						}
					}
					return densityRange;
				
				// The upper bound is exclusive. Example: min -1024 and max 3071 give {-1024,
				// 3072}.
				case Render.Volume.densityRange: 
					return new int[]{minDensityValue, maxDensityValue + 1};
				
				// Pairs of (density, opacity) forming a linear ramp. With the same range this is
				// {-1024, 0.0, 3072, 1.0}.
				case Render.Classification.opacityMap: 
					return new double[]{minDensityValue, 0.0, maxDensityValue + 1, 1.0};
				
				case Render.Classification.redMap: 
				case Render.Classification.greenMap: 
				case Render.Classification.blueMap: 
					// This checks the data set passed in, not the series. Without an opacity map,
					// each color channel is a constant 1.0 across the range.
					if (!dataSet.contains(Render.Classification.opacityMap))
					{
						return new double[]{minDensityValue, 1.0, maxDensityValue + 1, 1.0};
					}
					else
					{
						// Keeps the opacity map's density positions and sets every value to 1.0.
						// Example: {-1024, 0.0, 3072, 1.0} becomes {-1024, 1.0, 3072, 1.0}.
						double[] nodes = (double[]) dataSet.get(Render.Classification.opacityMap).toArray();
						double[] vertices = new double[nodes.Length];
						for (int i = 0; i < nodes.Length; i += 2)
						{
							vertices[i] = nodes[i];
							vertices[i + 1] = 1.0;
						}
						return vertices;
					}
					
				// Each string holds a color, a density and an opacity, separated by spaces.
				// Example: "#FFFFFF -1024 0.0" and "#FFFFFF 3072 1.0".
				case Render.Classification.vertices: 
					return new string[]{"#FFFFFF " + minDensityValue + " 0.0", "#FFFFFF " + (maxDensityValue + 1) + " 1.0"};
				
				default: 
					throw new java.lang.IllegalArgumentException("No default available for tag " + tag);
				
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override System.Object MemberwiseClone()
		{
			object tmp = ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		/// <summary>
		/// Sentry over an activated image that remembers the RENDER pin the image came from.
		/// ActiveImageListener uses the pin to reach the pin's DataView when the image changes.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(42)]
		private class ActiveImageSentry : DataDomainSentry
		{
			[com.ms.vjsharp.cor.JavaFlags(32)]
			[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
			[com.ms.vjsharp.cor.InnerAttribute]
			public class ImageQualifier:Qualifier
			{
				/// <summary>
				/// Accepts a candidate only by its name: the image host name, volume:Render3D or
				/// volume:Series. The parent argument is not consulted.
				/// </summary>
				public virtual bool belongs(DataSet candidate, DataSet parent)
				{
					bool result;
					if (StringImpl.equals(candidate.name(), Image.hostName))
					{
						result = true;
					}
					else if (StringImpl.equals(candidate.name(), "volume:Render3D"))
					{
						result = true;
					}
					else if (StringImpl.equals(candidate.name(), "volume:Series"))
					{
						result = true;
					}
					else
					{
						result = false;
					}
					return result;
				}
				public ImageQualifier()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public virtual System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}

			public readonly Pin pin;
			
			public ActiveImageSentry(Pin pin, DataNode image):base(image, new ImageQualifier())
			{
				this.pin = pin;
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public new virtual System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		/// <summary>
		/// Tags and template for the model DataSet carried on the MODEL port.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Model
		{
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Activation
			{
				public static readonly string Name = "ModelPort.activator";
				/// <summary>
				/// Equal to the tags set in the static template, so a completed model carries a pin
				/// name and a point under these tags.
				/// </summary>
				public const int pin = 1074221066;
				public const int point = 1074221067;
				public Activation()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			public const int activation = 1074221088;
			[com.ms.vjsharp.cor.JavaFlags(25)]
			public static DataSet template()
			{
				// Returns a copy, so ModelPortListener can complete a model with it without
				// altering the shared template.
				return (DataSet) Renderer3D._templateModel.copy();
			}
			public Model()
			{
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		/// <summary>
		/// Data tags for the render description that activate merges into each image, plus its
		/// lazily loaded template.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Render
		{
			public const int render3D = 537350401;
			/// <summary>
			/// One-element array used both as the cache slot and as the lock object for template().
			/// </summary>
			private static readonly DataSet[] _template = new DataSet[]{null};
			
			/// <summary>
			/// The first call loads the template through Preference.getTemplate with the Infoset
			/// class and the three resource names, all under the lock. Later calls reuse it. The
			/// copy is made after the lock is released, and each caller gets its own copy.
			/// </summary>
			public static DataSet template()
			{
				DataSet t;
				lock (_template)
				{
					{
						if (_template[0] == null)
						{
							_template[0] = Preference.getTemplate(Renderer3D.Infoset.klass(), "render.model", "render.graft", "render.xml");
						}
					}
					t = _template[0];
				}

				DataSet result = (DataSet) t.copy();

				return result;
			}
			public Render()
			{
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Render3D
			{
				public const string Name = "volume:Render3D";
				/// <summary>
				/// Tag of the series list that connect and its sibling methods read from each
				/// image's first render3D entry.
				/// </summary>
				public const int series = 537350400;
				public const int type = 537350473;
				public const int geometry = 537350402;
				public const int volume = 537350403;
				public const int interactivity = 537350821;
				public const int priority = 537350822;
				public Render3D()
				{
				}
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Geometry
			{
				public const string Name = "volume:Geometry";
				public const int type = 537350404;
				public const int interpolation = 537350405;
				public const int thickness = 537350407;
				public const int baseplane = 537350408;
				public const int lights = 537350836;
				public const int boxClip = 537350837;
				public const int quality = 537350838;
				public const int samplingStep = 537350839;
				public const int curve = 537350840;
				public const int top = 537350832;
				public const int bottom = 537350833;
				public const int left = 537350834;
				public const int right = 537350835;
				public const int near = 537350841;
				public const int far = 537350842;
				public Geometry()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Curve
			{
				public const string Name = "volume:Curve";
				public const int type = 537350688;
				public const int points = 537350689;
				public const int order = 537350690;
				public Curve()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class BasePlane
			{
				public const string Name = "volume:BasePlane";
				public const int center = 537350422;
				public const int normal = 537350423;
				public const int upvect = 537350424;
				public BasePlane()
				{
				}
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Light
			{
				public const string Name = "volume:Light";
				public const int position = 537350704;
				public const int intensity = 537350705;
				public Light()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class BoxClip
			{
				public const string Name = "volume:BoxClip";
				public const int extents = 537350725;
				public BoxClip()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class WedgeClip
			{
				public const string Name = "volume:WedgeClip";
				public const int position = 537350723;
				public const int direction = 537350724;
				public const int extents = 537350725;
				public const int type = 537350726;
				public WedgeClip()
				{
				}
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(41)]
			public class BinaryClip
			{
				public BinaryClip()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public virtual System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(41)]
			public class CustomBinaryClip
			{
				public const string Name = "volume:CustomBinaryClip";
				public CustomBinaryClip()
				{
				}
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public virtual System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class ExtrusionClip : BinaryClip
			{
				public const string Name = "volume:ExtrusionClip";
				public const int operands = 537350721;
				public const int extents = 537350722;
				public ExtrusionClip()
				{
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Extrusion
			{
				public const string Name = "volume:Extrusion";
				public const int baseplane = 537350736;
				public const int roi = 537350737;
				public const int outside = 537350738;
				public const int roiOrigin = 537350739;
				public const int roiPixelSize = 537350740;
				public Extrusion()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class BinaryCompositionClip : BinaryClip
			{
				public const string Name = "volume:BinaryCompositionClip";
				public const int operatorA = 537350800;
				public const int operatorB = 537350801;
				public const int operation = 537350802;
				public const int extents = 537350803;
				public BinaryCompositionClip()
				{
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class ThresholdClip : BinaryClip
			{
				public const string Name = "volume:ThresholdClip";
				public const int densityRange = 537350864;
				public const int interpolation = 537350865;
				public ThresholdClip()
				{
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class BinaryRegionGrowClip : BinaryClip
			{
				public const string Name = "volume:BinaryRegionGrowClip";
				public const int densityRange = 537350880;
				public const int tolerance = 537350881;
				public const int inclusiveSeeds = 537350882;
				public const int exclusiveSeeds = 537350883;
				public const int bridgeThickness = 537350884;
				public const int dilationMagnitude = 537350885;
				public const int fillHoles = 537350886;
				public const int binaryVolume = 537350887;
				public BinaryRegionGrowClip()
				{
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class FuzzyRegionGrowClip : BinaryClip
			{
				public const string Name = "volume:FuzzyRegionGrowClip";
				public const int seeds = 537350848;
				public const int maximumSize = 537350849;
				public const int distanceWeightType = 537350850;
				public const int pathLengthWeight = 537350851;
				public const int euclideanWeight = 537350852;
				public const int minimumDensity = 537350853;
				public const int minimumMembership = 537350854;
				public const int membershipThreshold = 537350855;
				public const int dilationMagnitude = 537350856;
				public const int interpolation = 537350857;
				public const int densityRange = 537350858;
				public const int opacityMap = 537350860;
				public const int computable = 537350859;
				public FuzzyRegionGrowClip()
				{
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Volume
			{
				public const string Name = "volume:Volume";
				public const int name = 1074221056;
				/// <summary>
				/// Same tag value as Series.instance below.
				/// </summary>
				public const int seriesInstance = 537350471;
				public const int densityRange = 537350752;
				public const int renderMode = 537350416;
				public const int renderBackground = 537350754;
				public const int renderBackgroundColor = 537350753;
				public const int classification = 537350757;
				public const int boxClip = 537350758;
				public const int binaryClip = 537350762;
				public const int wedgeClip = 537350761;
				public const int binaryClipPostProcess = 537350763;
				public const int gradientType = 537350759;
				public const int gradientKernel = 537350760;
				public const int gradientMagnitudeScale = 537350764;
				public const int save = 537350765;
				public Volume()
				{
				}
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Series
			{
				public const string Name = "volume:Series";
				/// <summary>
				/// Tag read as the pin name when matching a series to INPUT and SOURCE pins.
				/// ActiveImageListener also watches it, and a change re-runs connect for the whole
				/// image.
				/// </summary>
				public const int instance = 537350471;
				public const int interpolation = 537350770;
				public const int interpolationCubicFilter = 537350771;
				public const int densityRange = 537350772;
				public Series()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Classification
			{
				public const string Name = "volume:Classification";
				public const int name = 1074221056;
				public const int redMap = 537350784;
				public const int greenMap = 537350785;
				public const int blueMap = 537350786;
				public const int opacityMap = 537350787;
				public const int vertices = 537350788;
				public const int wedgeClip = 537350789;
				public const int boxClip = 537350790;
				public const int binaryClip = 537350791;
				public const int opacityModulationDensityRange = 537350792;
				public const int opacityModulationMap = 537350793;
				public Classification()
				{
				}
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
		}
		/// <summary>
		/// Integer indexes into an object's aspects(context) map, as opposed to the data tags in
		/// Render.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class RenderContext
		{
			public RenderContext()
			{
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Image
			{
				/// <summary>
				/// Aspect index where activate stores the ActiveImageSentry. Its presence marks an
				/// image as already activated.
				/// </summary>
				[com.ms.vjsharp.cor.JavaFlags(24)]
				public const int sentry = (-1);
				/// <summary>
				/// Aspect index whose string value ActiveImageListener copies into the image's
				/// presentation.
				/// </summary>
				[com.ms.vjsharp.cor.JavaFlags(24)]
				public const int backgroundColor = (-2);
				public const int compositeProjector = 0;
				public const int perspectiveProjector = 1;
				public const int currentProjector = 2;
				public const int compositeProjectorAgile = 3;
				public const int perspectiveProjectorAgile = 4;
				public const int prefine = 5;
				public const int reformat = 10;
				public const int cutSurface = 11;
				public const int finishOperation = 20;
				public const int stackTransform = 21;
				public const int agileFinishOperation = 22;
				public Image()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
				[com.ms.vjsharp.cor.JavaFlags(57)]
				public sealed class CurveDescription
				{
					public const int spline = 30;
					[com.ms.vjsharp.cor.JavaFlags(24)]
					public const int firstPoint = 31;
					[com.ms.vjsharp.cor.JavaFlags(24)]
					public const int firstTangent = 32;
					public CurveDescription()
					{
					}
					[com.ms.vjsharp.cor.JavaFlags(4227077)]
					[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
					public System.Object MemberwiseClone()
					{
						object tmp = ObjectImpl.clone(this);
						return base.MemberwiseClone();
					}
					[com.ms.vjsharp.cor.JavaFlags(4227073)]
					public override System.String ToString()
					{
						return ObjectImpl.jloToString(this);
					}
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Series
			{
				public const int sliceStack = 0;
				/// <summary>
				/// dataView (1) and sourceFilename (19) are the two entries written by the connect
				/// methods. pixelRescale (6), bitsStored (9), pixelRepresentation (10) and the
				/// modality bounds (12, 13) feed scaleGLTrafos and defaultValue.
				/// </summary>
				public const int dataView = 1;
				public const int orientation = 2;
				public const int pixelSize = 3;
				public const int corners = 4;
				public const int bounds = 5;
				[com.ms.vjsharp.cor.JavaFlags(24)]
				public const int pixelRescale = 6;
				public const int minStoredValue = 7;
				public const int maxStoredValue = 8;
				public const int bitsStored = 9;
				public const int pixelRepresentation = 10;
				public const int stackSpaceBounds = 11;
				public const int minModalityValue = 12;
				public const int maxModalityValue = 13;
				public const int scalarMultiplier = 14;
				public const int modalityGLTrafo = 15;
				public const int readEvent = 16;
				public const int persistentVolume = 17;
				public const int persistentVolumeAgile = 18;
				public const int sourceFilename = 19;
				public const int sliceCount = 20;
				public const int bitsAllocated = 21;
				public const int highBit = 22;
				public const int rescaleIntercept = 23;
				public const int rescaleSlope = 24;
				public const int pixelSpacing = 25;
				public const int inputOrdinal = 26;
				public Series()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Geometry
			{
				public const int orientation = 0;
				public const int center = 1;
				public Geometry()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Clip
			{
				public const int limit3D = 0;
				public const int limit3DAgile = 1;
				public const int binaryVolume = 2;
				public const int binaryVolumeAgile = 3;
				public const int extruder = 4;
				public const int visibilityFilter = 5;
				public const int visibilityFilterAgile = 6;
				public const int series = 7;
				public Clip()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Classification
			{
				public const int classifier = 0;
				public const int classifierAgile = 1;
				public const int series = 2;
				public Classification()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Light
			{
				public const int light = 0;
				public Light()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Volume
			{
				public const int stackInterpolator = 0;
				public const int stackInterpolatorAgile = 1;
				public const int volume = 2;
				public const int volumeAgile = 3;
				public const int multiClassifier = 4;
				public const int multiClassifierAgile = 5;
				public const int series = 6;
				public Volume()
				{
				}
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class FuzzyRegionGrowClipping
			{
				public const int eventInterface = 1;
				public FuzzyRegionGrowClipping()
				{
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public System.Object MemberwiseClone()
				{
					object tmp = ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
		}
		/// <summary>
		/// The "volume" infoset. Its instance is looked up from the infospace when the class
		/// initializes, and klass() is passed to Preference.getTemplate by Render.template.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Infoset
		{
			[com.ms.vjsharp.cor.JavaFlags(25)]
			public static string prefix()
			{
				return "volume";
			}
			public static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix());
			public static void  init()
			{
			}
			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(Renderer3D.Infoset));
			}
			public Infoset()
			{
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ModelActivationSet:ActivationSet
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private Renderer3D renderer;
			/// <summary>
			/// Returns null as its cookie. An image that already holds a sentry at index -1 is
			/// skipped, so activating it again adds no second listener.
			/// </summary>
			public override object activate(Site site)
			{
				DataNode image = site.image;
				if (image.aspects(renderer.contextFactory).contains(- 1))
				{
					return null;
				}
				
				// BEGIN image initialization
				image.beginUpdate();
				try 
				{
					// Render.template returns a fresh copy, so completing one image never changes
					// another image's defaults.
					image.complete(Renderer3D.Render.template());
					DataSentry activeImageSentry = new ActiveImageSentry(site.pin, image);
					activeImageSentry.addListener(renderer.activeImageSink);
					image.aspects(renderer.contextFactory).set(- 1, activeImageSentry);
				}
				finally 
				{
					image.endUpdate();
				}
				// END image initialization
				// BEGIN presentation initialization
				DataNode presentation = site.presentation;
				presentation.beginUpdate();
				try 
				{
					// Derived only after the image has been completed, so the presentation copies
					// attributes from the completed image. Each derived attribute is set on the
					// site's presentation one at a time.
					DataNode presentationTemplate = SoftcopyPresentation.derive(image);
					Iterator presentationAttributes = presentationTemplate.iterator();
					while (presentationAttributes.hasNext())
					{
						presentation.set((DataAttribute) presentationAttributes.next());
					}
				}
				finally 
				{
					presentation.endUpdate();
				}
				// END presentation initialization
				ImagingAspect imagingAspect3D = (ImagingAspect) renderer.contextFactory.bind(image);
				imagingAspect3D.addParent(imagingAspect3D);
				renderer.connect(image);
				return null;
			}
			/// <summary>
			/// Returns at once if the image has no sentry, which covers images that activate
			/// skipped. Otherwise it reverses activate: it detaches the listener, drops index -1,
			/// calls removeParent on the image's imaging aspect, and unbinds the image from the
			/// context.
			/// </summary>
			public override void  deactivate(Site site, System.Object cookie)
			{
				DataNode image = site.image;
				DataSentry activeEntity = (DataSentry) image.aspects(renderer.contextFactory).get(- 1);
				if (activeEntity == null)
				{
					return ;
				}
				
				activeEntity.removeListener(renderer.activeImageSink);
				image.aspects(renderer.contextFactory).remove(- 1);
				ImagingAspect imagingAspect3D = (ImagingAspect) ImagingAspect.seek(image, renderer.contextFactory);
				imagingAspect3D.removeParent(imagingAspect3D);
				renderer.contextFactory.unbind(image);
			}
			public ModelActivationSet(Renderer3D owner, Port renderPort):base(renderPort)
			{
				renderer = owner;
				if (owner == null)
					ObjectImpl.getClass(owner);
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public new virtual System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class ModelPortListener:Portal.Listener
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private Renderer3D renderer;
			/// <summary>
			/// A non-null model is first completed from a copy of the model template, so missing
			/// activation tags get their defaults. The model, or null, then becomes the activation
			/// set's data set.
			/// </summary>
			public virtual void  connected(Pin pin)
			{
				DataSet m = (DataSet) pin.wire();
				if (m != null)
				{
					m.complete(Renderer3D.Model.template());
				}
				renderer.model.setDataSet(m);
			}
			public virtual void  disconnected(Pin pin)
			{
				renderer.model.setDataSet(null);
			}
			public ModelPortListener(Renderer3D owner)
			{
				renderer = owner;
				if (owner == null)
					ObjectImpl.getClass(owner);
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class InputPortListener:Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Renderer3D renderer;
			public virtual void  connected(Pin pin)
			{
				
				// Only images already activated through the model are updated. Images activated
				// later pick up this pin through connect in activate.
				for (Iterator i = renderer.model.iterator(); i.hasNext(); )
				{
					ActivationSet.Site site = (ActivationSet.Site) i.next();
					renderer.connectInput(site.image, pin);
				}
			}
			public virtual void  disconnected(Pin pin)
			{
				
				for (Iterator i = renderer.model.iterator(); i.hasNext(); )
				{
					ActivationSet.Site site = (ActivationSet.Site) i.next();
					renderer.disconnectInput(site.image, pin);
				}
			}
			public InputPortListener(Renderer3D owner)
			{
				renderer = owner;
				if (owner == null)
					ObjectImpl.getClass(owner);
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class SourcePortListener:Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Renderer3D renderer;
			/// <summary>
			/// Before sources are bound, the shared volume context is marked as using stored
			/// volumes. Every connect sets the flag, and a disconnect clears it only when no other
			/// SOURCE pin remains.
			/// </summary>
			public virtual void  connected(Pin pin)
			{
				
				((VolumeContext) renderer.contextFactory).set("volume.stored", java.lang.Boolean.TRUE);
				for (Iterator i = renderer.model.iterator(); i.hasNext(); )
				{
					ActivationSet.Site site = (ActivationSet.Site) i.next();
					renderer.connectSource(site.image, pin);
				}
			}
			public virtual void  disconnected(Pin pin)
			{
				
				// The flag becomes true if the port lists any pin other than the one being
				// disconnected. Example: with pins A and B listed while B disconnects, A keeps the
				// flag set. If only B is listed, volume.stored is set to false.
				bool stillWired = false;
				for (int k = 0; k < renderer.port(SOURCE).count(); ++k)
				{
					if (renderer.port(SOURCE).pin(k) != pin)
					{
						stillWired = true;
					}
				}
				if (!stillWired)
				{
					((VolumeContext) renderer.contextFactory).set("volume.stored", java.lang.Boolean.FALSE);
				}
				// Per-series source names are removed only for series whose instance equals the
				// disconnected pin's name.
				for (Iterator i = renderer.model.iterator(); i.hasNext(); )
				{
					ActivationSet.Site site = (ActivationSet.Site) i.next();
					renderer.disconnectSource(site.image, pin);
				}
			}
			public SourcePortListener(Renderer3D owner)
			{
				renderer = owner;
				if (owner == null)
					ObjectImpl.getClass(owner);
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class RenderPortListener:Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Renderer3D renderer;
			public virtual void  connected(Pin pin)
			{
			}
			public virtual void  disconnected(Pin pin)
			{
			}
			public RenderPortListener(Renderer3D owner)
			{
				renderer = owner;
				if (owner == null)
					ObjectImpl.getClass(owner);
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ActiveImageListener:StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Renderer3D renderer;
			/// <summary>
			/// Walks every entry of the event. Attribute changes are handled first, and continue
			/// skips the aspect check for those entries. Aspect changes are acted on only when they
			/// belong to the renderer's context.
			/// </summary>
			public virtual void  occurred(System.Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); ++i)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange change = (AttributeStateChange) e.get(i);
						switch (change.tag())
						{
							
							case 2621697:
								// Rescales the grey-level transforms of the image watched by the
								// sentry, using the DataView wired to the sentry's RENDER pin.
								ActiveImageSentry aiSentry = (ActiveImageSentry) source;
								renderer.scaleGLTrafos(((DataView) aiSentry.pin.wire()), ((DataNode) aiSentry.getDataSet()));
								break;
							
							case Render.Series.instance:  // volume.Series.seriesInstance
								// A new series instance changes which pins the series matches.
								// Clearing both aspect entries before connect stops a stale view
								// or file name from staying on the series.
								DataSet image = ((DataSentry) source).getDataSet();
								renderer.disconnect(image);
								renderer.connect(image);
								break;
							}
						continue;
					}
					if (e.get(i) is AspectStateChange)
					{
						AspectStateChange change = (AspectStateChange) e.get(i);
						if (change.context() == renderer.contextFactory)
						{
							switch (change.tag())
							{
								
								// Copies the image's background color string, or null when the
								// image has no aspect map, into the first value of presentation
								// tag 537350293 of the view on the sentry's pin.
								case - 2:  // for the backgroundColor property of the Image
									ActiveImageSentry sentry = (ActiveImageSentry) source;
									DataNode node = (DataNode) sentry.getDataSet();
									string des = (node.aspects(renderer.contextFactory) == null)?null:(string) node.aspects(renderer.contextFactory).get(- 2);
									((DataSet) ((DataView) sentry.pin.wire()).presentation(node)).setAt(537350293, 0, des);
									break;
								}
						}
					}
				}
			}
			public ActiveImageListener(Renderer3D owner)
			{
				renderer = owner;
				if (owner == null)
					ObjectImpl.getClass(owner);
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				object tmp = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		/// <summary>
		/// Listener contract for the agile finish operation. Each event delivers the image and the
		/// context it was rendered in.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface AgileFinishOperation
		{
			void  addListener(Listener listener);
			void  removeListener(Listener listener);
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			[com.ms.vjsharp.cor.JavaInterface]
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
			public interface Listener:java.util.EventListener
			{
				void  occurred(DataSet image, Context context);
			}
		}
		/// <summary>
		/// Progress contract for binary region growing. Each report gives the current pass and the
		/// total number of passes.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface BinaryRegionGrowClippingEventInterface
		{
			void  addProgressListener(ProgressListener listener);
			void  removeProgressListener(ProgressListener listener);
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			[com.ms.vjsharp.cor.JavaInterface]
			public interface ProgressListener:java.util.EventListener
			{
				void  occurred(BinaryRegionGrowClippingEventInterface source, int currentPass, int totalPasses);
			}
		}
		/// <summary>
		/// Same contract as AgileFinishOperation, for the finish operation.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		[com.ms.vjsharp.cor.JavaInterface]
		public interface FinishOperation
		{
			void  addListener(Listener listener);
			void  removeListener(Listener listener);
			[com.ms.vjsharp.cor.JavaInterface]
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
			public interface Listener:java.util.EventListener
			{
				void  occurred(DataSet image, Context context);
			}
		}
		/// <summary>
		/// Event contract for fuzzy region growing, with separate add/remove pairs for start,
		/// progress, compute-finish, finish and error listeners.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface FuzzyRegionGrowClippingEventInterface
		{
			void  addStartListener(StartListener listener);
			void  removeStartListener(StartListener listener);
			void  addProgressListener(ProgressListener listener);
			void  removeProgressListener(ProgressListener listener);
			void  addComputeFinishListener(ComputeFinishListener listener);
			void  removeComputeFinishListener(ComputeFinishListener listener);
			void  addFinishListener(FinishListener listener);
			void  removeFinishListener(FinishListener listener);
			void  addErrorListener(ErrorListener listener);
			void  removeErrorListener(ErrorListener listener);
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			[com.ms.vjsharp.cor.JavaInterface]
			public interface ComputeFinishListener:java.util.EventListener
			{
				void  occurred(FuzzyRegionGrowClippingEventInterface source);
			}
			[com.ms.vjsharp.cor.JavaInterface]
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			public interface ErrorDetail
			{
				bool isNoValidSeeds();
				bool isOutOfMemory();
			}
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			[com.ms.vjsharp.cor.JavaInterface]
			public interface ErrorListener:java.util.EventListener
			{
				void  occurred(FuzzyRegionGrowClippingEventInterface source, ErrorDetail detail);
			}
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			[com.ms.vjsharp.cor.JavaInterface]
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
			public interface FinishListener:java.util.EventListener
			{
				void  occurred(FuzzyRegionGrowClippingEventInterface source);
			}
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			[com.ms.vjsharp.cor.JavaInterface]
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
			public interface ProgressListener:java.util.EventListener
			{
				/// <summary>
				/// Progress reports carry the current pass, the percentage of voxels processed and
				/// the total number of passes.
				/// </summary>
				void  occurred(FuzzyRegionGrowClippingEventInterface source, int currentPass, int percentageVoxelsProcessed, int totalPasses);
			}
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
			[com.ms.vjsharp.cor.JavaInterface]
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			public interface StartListener:java.util.EventListener
			{
				void  occurred(FuzzyRegionGrowClippingEventInterface source);
			}
		}
	}
}
