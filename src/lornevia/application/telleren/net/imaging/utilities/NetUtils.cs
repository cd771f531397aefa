/*
 * Static imaging helpers that name an image's orientation, find views wired to a lock-step
 * reflector's "#InputPort", gather annotated presentations and edit graphics. viewName derives a
 * localized orientation name from the image normal, and getDataView matches that name against the
 * first image of each wired view. The dataView overloads instead look a view up by pin name, taken
 * from an image's acquired-view tag. The orientation names are read from the locale resource
 * manager when the type is initialized, so that manager must already be bound in ContextBroker.
 */
using System;
using System.Collections;
using System.Reflection;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.embryos.client.imaging;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.toolkit.utility;
using lornevia.util;

namespace lornevia.application.telleren.net.imaging.utilities
{
	/// <summary>
	/// A collection of imaging utilities for NET module
	/// </summary>
	public sealed class NetUtils
	{
		private NetUtils()
		{
		}

		public static String getCoronalViewName()
		{
			return coronalText;
		}

		public static String getSagittalViewName()
		{
			return sagittalText;
		}

		public static String getAxialViewName()
		{
			return axialText;
		}

		public static String getObliqueViewName()
		{
			return obliqueText;
		}

		/// <summary>
		/// Adds the graphic's aspect, obtained through the imaging context, to the
		/// GRAPHIC_ANNOTATION list of the image's presentation when one exists. In either case it
		/// records mprImage and its presentation as hidden aspects of the graphic.
		/// </summary>
		public static void  appendGraphic(LockStepDataViewReflector dataView, DataNode mprImage, DataSet image, DataSet graphic)
		{
			// create an attribute
            ContextAspectFactory raspectFactory = (ContextAspectFactory)lornevia.core.ContextBroker.bindToObject("#ImagingContext"); 
			DataSet arspect = (DataSet) graphic.getAspect((Context) raspectFactory, Imaging.GRAPHIC_ASPECT);
			// put it in the presenation
			DataSet presentation = dataView.presentation((DataNode) image);
			if (presentation != null)
			{
				presentation.add(NetContext.GRAPHIC_ANNOTATION, arspect);
			}
			// hidden attr
			graphic.aspects((Context) raspectFactory).set(Imaging.MPR_IMAGE, mprImage);
			graphic.aspects((Context) raspectFactory).set(Imaging.MPR_IMAGE_PRESENTATION, dataView.presentation(mprImage));
		}

		/// <summary>
		/// Give a human name for 'primary' orientation.
		/// </summary>
		public static String viewName(DataSet image)
		{
			String viewString = getResourceString("UnknownText");
			if (image != null)
			{
				// The normal is the cross product of the two orientation vectors. Each absolute
				// component above EPSILON counts, and the largest picks the name (x sagittal, y
				// coronal, z axial), with ties going to the earlier axis. For example, normal (0,
				// 0.6, 0.8) counts two components and gives the axial name followed by the oblique
				// text, while (0, 0, 1) gives the plain axial name. A null image, or a normal with
				// every component within EPSILON, keeps the unknown text.
				Vector[] orientation = ImageCalculator.getOrientation(image);
				Vector normal = Vector.vectorproduct(orientation[0], orientation[1]);
				
				double sx = System.Math.Abs(normal.x());
				double sy = System.Math.Abs(normal.y());
				double sz = System.Math.Abs(normal.z());
				
				double max = 0.0;
				int count = 0;
				if (System.Math.Abs(sx - 0.0) > EPSILON)
				{
					count++;
					max = sx;
					viewString = getSagittalViewName();
				}
				if (System.Math.Abs(sy - 0.0) > EPSILON)
				{
					count++;
					if (sy > max)
					{
						max = sy;
						viewString = getCoronalViewName();
					}
				}
				if (System.Math.Abs(sz - 0.0) > EPSILON)
				{
					count++;
					if (sz > max)
						viewString = getAxialViewName();
				}
				
				if (count > 1)
				{
					viewString += getObliqueViewName();
				}
			}
			return viewString;
		}

		public static DataView dataView(LockStepDataViewReflector inputDataView, DataSet mprImage)
		{
			DataView idataView = null;
			// The ACQUIRED_VIEW value is used as a pin name on the input port; without that tag
			// the result is null.
			if (mprImage.contains(NetContext.ACQUIRED_VIEW))
			{
				idataView = dataView(inputDataView, mprImage.getStringAt(NetContext.ACQUIRED_VIEW, 0));
			}
			return idataView;
		}

		public static DataView getDataView(LockStepDataViewReflector inputDataView, String viewString)
		{
			// Returns the first wired view whose image at position 0 has a view name equal to
			// viewString, ignoring case, or null when no pin matches. The name includes any
			// oblique suffix, so an oblique view matches only the combined text.
			Port inputPort = inputDataView.port("#InputPort");
			for (int i = 0; i < inputPort.count(); i++)
			{
				DataView idataView = (DataView) inputPort.pin(i).wire();
				DataNode mprImage = idataView.image(new DataPoint(0));
				String name = viewName(mprImage);
				if (viewString.Equals(name, StringComparison.OrdinalIgnoreCase))
					return idataView;
			}
			return null;
		}

		/// <summary>
		/// Return a data view that corresponds to specified index.
		/// </summary>
		public static DataView dataView(LockStepDataViewReflector inputDataView, String index)
		{
			DataView idataView = null;
			Port inputPort = inputDataView.port("#InputPort");
			// A pin name absent from the port gives null instead of a lookup on that pin.
			if (inputPort.contains(index))
			{
				idataView = (DataView) inputPort.pin(index).wire();
			}
			return idataView;
		}

		/// <summary>
		/// Scroll the view at the specified index to the center of an image.
		/// </summary>
		public static void  scrollToImage(LockStepDataViewReflector inputDataView, int index, DataSet image)
		{
			// Sets the centre attribute of the base plane of the reflector's image at index to the
			// centre of image.
			DataNode mprImage = inputDataView.image(new DataPoint(index));
			PlaneUtils.baseplane(mprImage).set(537350422 /* centre */, Vector.toArray(PlaneUtils.imageCenter(image)));
		}

		public static java.util.List annotatedPresentations(LockStepDataViewReflector lockStepDataView)
		{
			java.util.List presentations = new java.util.ArrayList();
			// Collects, for every image along dimension 0 of the reflector, the annotated
			// presentations of its view into one list, ordered by image index and then by
			// position.
			for (int i = 0; i < lockStepDataView.length(0); i++)
			{
				appendAnnotatedPresentations(lockStepDataView, lockStepDataView.image(new DataPoint(i)), presentations);
			}
			return presentations;
		}

		public static java.util.List annotatedPresentations(LockStepDataViewReflector lockStepDataView, DataSet mprImage)
		{
			java.util.List presentations = new java.util.ArrayList();
			appendAnnotatedPresentations(lockStepDataView, mprImage, presentations);
			return presentations;
		}

        private static void appendAnnotatedPresentations(LockStepDataViewReflector lockStepDataView, DataSet mprImage, java.util.List presentations)
		{
			// dataView returns null when the image lacks an acquired-view tag; such an image
			// adds no presentations.
			DataView view = dataView(lockStepDataView, mprImage);
			if (view == null)
				return;
			for (int i = 0; i < view.length(0); i++)
			{
				DataPoint at = new DataPoint(i);
				DataSet presentation = view.presentation(at);
				if (presentation != null && presentation.includes(NetContext.GRAPHIC_ANNOTATION))
				{
					presentations.add(presentation);
				}
			}
		}

		/// <summary>
		/// Clear all graphics created by a specified user
		/// </summary>
		public static void  clearGraphics(DataNode presentation, String userName)
		{
			// Annotations are removed from the GRAPHIC_ANNOTATION list in a second pass so the
			// selected array is not changed while it is walked.
			DataEntity[] layers = presentation.select(".//dicom:GraphicAnnotation");
            IList layerForRemove = new ArrayList();
			for (int i = 0; i < layers.Length; i++)
			{
				DataSet anno = (DataSet) layers[i];
				String createdBy = anno.getStringAt(NetContext.GRAPHIC_CREATED_BY, 0, "");
                if (userName.Equals(lornevia.application.mirror.imaging.utilities.LayerUtils.getUserInfo(createdBy), StringComparison.OrdinalIgnoreCase))
				{
					layerForRemove.Add(anno);
				}
			}
			for (int i = 0; i < layerForRemove.Count; i++)
			{
				presentation.remove(NetContext.GRAPHIC_ANNOTATION, layerForRemove[i]);
			}
			
			// A layer matches when LayerUtils.getUserInfo of its GRAPHIC_CREATED_BY value equals
			// userName, ignoring case. Matching layers are removed as contexts inside the loop and
			// then dropped from the GRAPHIC_LAYER list in a second pass.
			DataEntity[] graphics = presentation.select(".//dicom:GraphicLayer");
			IList graphicForRemove = new ArrayList();
			for (int i = 0; i < graphics.Length; i++)
			{
				DataSet anno = (DataSet) graphics[i];
                    String createdBy = anno.getStringAt(NetContext.GRAPHIC_CREATED_BY, 0, "");
                    if (userName.Equals(lornevia.application.mirror.imaging.utilities.LayerUtils.getUserInfo(createdBy), StringComparison.OrdinalIgnoreCase))
					{
						graphicForRemove.Add(anno);
						presentation.remove((Context) anno);
					}
			}
			for (int i = 0; i < graphicForRemove.Count; i++)
			{
				presentation.remove(NetContext.GRAPHIC_LAYER, graphicForRemove[i]);
			}
		}

		/// <summary>
		/// Looks up key in the NetImagingUtilsRes resource bundle of the executing assembly,
		/// through the locale resource manager bound in ContextBroker, which is fetched again on
		/// each call.
		/// </summary>
		private static String getResourceString(String key)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
            LocaleResourceManager locale = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            String str = locale.getStringResource(assembly, "lornevia.application.telleren.net.imaging.utilities.resources.NetImagingUtilsRes", key);
			return str;
		}

		/// <summary>
		/// Magnitude at or below which a normal component counts as zero in viewName; because it is
		/// public and writable, changing it moves the point where views become oblique.
		/// </summary>
		public static double EPSILON = 1.0e-3;

		/// <summary>
		/// Resolved once when the type is initialized and kept from then on.
		/// </summary>
		private static String coronalText = getResourceString("CoronalText");
		private static String sagittalText = getResourceString("SagittalText");
		private static String axialText = getResourceString("AxialText");
		private static String obliqueText = getResourceString("ObliqueText");
	}
}
