/*
 * Builds, merges and splits softcopy presentation states held as DataNode trees. Each static
 * method on SoftcopyPresentation looks up a Provider through ContextBroker on every call, or makes
 * a default one, and forwards to it. derive copies what the first matching referenced state holds
 * for an image into a new state and fills every module still missing with defaults computed from
 * the image. The two merge overloads go the other way: they turn per-image states into one state
 * per study, referencing each item back to its image or pseudo image, and split breaks a stored
 * state into one state per referenced image. ContentRefiner and RefinementNotice let generated
 * defaults be rebuilt once the image is marked as loaded.
 */
#pragma warning disable 1591

namespace lornevia.data.dicom
{
	using System;
	using com.ms.vjsharp.lang;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.util;

	public partial class SoftcopyPresentation
	{
		/// <summary>
		/// Attribute tag looked up on each image in merge(Map); an image holding it is treated as
		/// 3D, gets a pseudo instance number and is referenced through a pseudo image that carries
		/// this attribute.
		/// </summary>
		private const int RENDER3D_TAG = 537350401;

		/// <summary>
		/// Presentation LUT shape written by ensureNormalizedContent for MONOCHROME1 images when no
		/// referenced state was applied.
		/// </summary>
		private const string INVERSE = "INVERSE";

		/// <summary>
		/// Shape added by ensureNormalizedContent and ensureMergedContent when a state has neither
		/// a presentation LUT sequence nor a shape.
		/// </summary>
		private const string IDENTITY = "IDENTITY";

		private const string MONOCHROME1 = "MONOCHROME1";

		/// <summary>
		/// When true, ensureNormalizedContent asks updateLutDescriptor to re-estimate the bit depth
		/// of an image's own VOI LUT if the image has 16 bits allocated and fewer bits stored.
		/// </summary>
		public static readonly bool voiLutSequenceCorrect;

		/// <summary>
		/// Filled lazily by refineEnabled; a null reference means the preference has not been read
		/// yet, which is why a boxed Boolean is used instead of a bool.
		/// </summary>
		private static java.lang.Boolean _refineEnabled;

		public static bool contains(SequenceAttribute seq, DataSet set)
		{
			// Membership is by content equality through Provider.isEqual, not by object identity,
			// so a copied item still counts as contained.
			return SoftcopyPresentation.getProvider().contains(seq, set);
		}

		public static int convertOverlayPlaneTag(int tag, int group)
		{
			// getOverlayPlanes uses this to turn a tag of the OverlayPlane module into the
			// matching tag of one repeating overlay group.
			return SoftcopyPresentation.getProvider().convertOverlayPlaneTag(tag, group);
		}

		public static DataNode derive(DataNode image)
		{
			// Provider.derive turns the null list into an empty one, so the result is built from
			// image defaults alone.
			return SoftcopyPresentation.derive(image, null);
		}

		public static DataNode derive(DataNode image, java.util.List refstates)
		{
			return SoftcopyPresentation.getProvider().derive(image, refstates);
		}

		public static java.util.List split(java.util.List refstates)
		{
			// A null list yields null; otherwise the result holds one state per referenced image
			// or pseudo image, with graphic types translated back and child annotations nested
			// again.
			return SoftcopyPresentation.getProvider().split(refstates);
		}

		public static int getOverlayPlaneGroup(int id)
		{
			// Inverse of the plane id mapping: id 1 gives group 0x6000 and id 16 gives 0x601E; any
			// other id throws IllegalArgumentException.
			return SoftcopyPresentation.getProvider().getOverlayPlaneGroup(id);
		}

		public static java.util.List getReferences(DataNode state)
		{
			// The result holds one reference per referenced image, or one per listed frame, and is
			// an immutable empty list when the state has no series references.
			return SoftcopyPresentation.getProvider().getReferences(state);
		}

		public static int indexOf(SequenceAttribute seq, DataSet set)
		{
			// Returns the index of the first item of seq whose content equals set, or -1 when none
			// does.
			return SoftcopyPresentation.getProvider().indexOf(seq, set);
		}

		public static bool isEqual(DataSet set1, DataSet set2)
		{
			return SoftcopyPresentation.getProvider().isEqual(set1, set2);
		}

		public static bool isEqual(SequenceAttribute sequence1, SequenceAttribute sequence2)
		{
			return SoftcopyPresentation.getProvider().isEqual(sequence1, sequence2);
		}

		public static void merge(DataView view, DataPoint[] points, java.util.List states)
		{
			// The resulting states are appended to the caller's list; nothing is returned.
			SoftcopyPresentation.getProvider().merge(view, points, states);
		}

		public static java.util.List merge(java.util.Map image2state)
		{
			return SoftcopyPresentation.getProvider().merge(image2state);
		}

		public static DataSet[] referencedImages(DataNode state)
		{
			// Returns null when the state is null or references no series; otherwise the image
			// reference items of every series, in sequence order.
			return SoftcopyPresentation.getProvider().referencedImages(state);
		}

		public static void unReferenceImage(SequenceAttribute seq)
		{
			// Removes the image reference sequence from every item of seq; a null seq does
			// nothing.
			SoftcopyPresentation.getProvider().unReferenceImage(seq);
		}

		public static void enableContentRefiner(DataNode image)
		{
			// Attaching a refiner depends on the refinement preference, but disabling below does
			// not, so a refiner attached earlier can be removed whatever the preference says now.
			if (SoftcopyPresentation.refineEnabled())
			{
				SoftcopyPresentation.getProvider().enableContentRefiner(image);
			}
		}

		public static void disableContentRefiner(DataNode image)
		{
			SoftcopyPresentation.getProvider().disableContentRefiner(image);
		}

		/// <summary>
		/// The lookup by fixed name happens on every call. The fallback instance is not stored, so
		/// each unbound call gets a fresh Provider; this works because the Provider keeps its
		/// shared data (infoset, overlay map, logger) in static fields.
		/// </summary>
		private static SoftcopyPresentation.Provider getProvider()
		{
			SoftcopyPresentation.Provider result = 
				(SoftcopyPresentation.Provider)ContextBroker.
				bindToObject("#SoftcopyPresentation.Provider");
			
			if (result == null)
			{
				result = new SoftcopyPresentation.Provider();
			}
			
			return result;
		}

		/// <summary>
		/// Chooses which pixel spacing describes the image: calibrated pixelSpacing first, then
		/// imager spacing corrected by the magnification factor, then plain pixelSpacing, else
		/// null. A frame is first resolved to its parent image, where these attributes live.
		/// </summary>
		public static DataAttribute getActingPixelSpacingAttribute(DataSet image)
		{
			DataAttribute result;
			if (image == null)
			{
				result = null;
			}
			else
			{
				bool flag;
				if (image != null)
				{
					int num;
					// The flag ends up true exactly when the data set's definition derives from
					// Frame in the image's infospace.
					if (image == null || !image.definition().
						isDerivedFrom(image.infospace().
						getDataSetDefinition(Dicom.Frame)))
					{
						num = 0;
					}
					else
					{
						num = 1;
					}

					flag = (num != 0);
				}
				else
				{
					flag = false;
				}

				// Only a DataNode can reach its parent, so a frame given as a plain DataSet is
				// read as it is.
				if (image is DataNode)
				{
					if (flag)
					{
						image = ((DataNode)(object)image).getParent();
					}
				}

				// Calibrated pixelSpacing wins only when both calibration type and description are
				// present; an uncalibrated pixelSpacing ranks below imager spacing, so an image
				// with both uses the imager values.
				if (image.sizeOf(Dicom.pixelSpacing, 0) == 2 && image.contains(Dicom.pixelSpacingCalibrationType) && 
					image.contains(Dicom.pixelSpacingCalibrationDescription))
				{
					result = image.get(Dicom.pixelSpacing);
				}
				else if (image.sizeOf(Dicom.imagerPixelSpacing, 0) == 2)
				{
					// A missing magnification factor defaults to 1.0, which leaves the imager
					// spacing unchanged.
					double doubleAt = image.getDoubleAt(Dicom.estimatedRadiographicMagnificationFactor, 0, 1.0);
					double[] array = (double[])image.get(Dicom.imagerPixelSpacing).toArray();
					// Dividing both values by the factor: imager spacing 0.2 by 0.2 with factor
					// 1.25 gives 0.16 by 0.16.
					array[0] /= doubleAt;
					array[1] /= doubleAt;
					// A factor of 0 turns any non-zero spacing into infinity; in that case the
					// unscaled imager values are read again and used as they are.
					if (double.IsInfinity(array[0]) || double.IsInfinity(array[1]))
					{
						Logger.getLogger("lornevia.data").warn(
							"The attribute estimatedRadiographicMagnificationFactor has zero value.");
						
						array = (double[])image.get(Dicom.imagerPixelSpacing).toArray();
					}

					// The result is a new attribute tagged as pixelSpacing, so callers read it the
					// same way as a calibrated spacing taken straight from the image.
					DataAttribute dataAttribute = 
						ContextBroker.infospace().
						createDataAttribute(Dicom.pixelSpacing);
					
					dataAttribute.set(array);
					result = dataAttribute;
				}
				else if (image.sizeOf(Dicom.pixelSpacing, 0) == 2)
				{
					result = image.get(Dicom.pixelSpacing);
				}
				else
				{
					result = null;
				}
			}

			return result;
		}

		public static java.util.List findStates(DataNode image, DataNode rootNode)
		{
			java.util.List result = 
				SoftcopyPresentation.getProvider().
				findStates(image, rootNode);
			
			return result;
		}

		/// <summary>
		/// Reads the presentation.refinement preference for this class once, defaulting to false;
		/// the cached value is kept for the life of the process, so a later preference change is
		/// not seen here.
		/// </summary>
		public static bool refineEnabled()
		{
			if (SoftcopyPresentation._refineEnabled == null)
			{
				// The negated test maps a true preference to Boolean.TRUE and a false one to
				// Boolean.FALSE.
				SoftcopyPresentation._refineEnabled = !
					Preference.getBoolean(java.lang.Class.FromType(
					typeof(SoftcopyPresentation)), 
					"presentation.refinement", false) ? 
					java.lang.Boolean.FALSE : java.lang.Boolean.TRUE;
			}
			
			return SoftcopyPresentation._refineEnabled.booleanValue();
		}

		public partial class Provider
		{
			/// <summary>
			/// Data set name used to create new states through the cached infoset in both merge
			/// overloads.
			/// </summary>
			private const string PRESENTATION_STATE = "PresentationState";

			/// <summary>
			/// Bounds both the group-to-id map (groups 0x6000 to 0x601E) and every overlay count
			/// check.
			/// </summary>
			private const int MAX_OVERLAY_PLANES = 16;

			/// <summary>
			/// Built once when the class loads. Keys are group numbers and values plane ids, both
			/// boxed Integers, so lookups must box their argument as getOverlayPlaneId does.
			/// </summary>
			private static readonly java.util.HashMap overlayPlaneIds = createOverlayPlaneIdsMap();

			/// <summary>
			/// Shared by all providers and set on first use by derive, both merge overloads or
			/// split. Helpers such as getOverlayPlanes, appendModule and the reference builders use
			/// it directly, so one of those entry points must have run first.
			/// </summary>
			private static Infoset infoset;

			private static Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(SoftcopyPresentation)));

			/// <summary>
			/// Lower bound of the default window range for signed 16-bit images of the one SOP
			/// class that ensureNormalizedContent clamps.
			/// </summary>
			private const int HU_MINIMUM = -1024;

			private const int HU_MAXIMUM = 3072;

			/// <summary>
			/// Order value given to every graphic layer item that createGraphicLayers creates.
			/// </summary>
			private const int GRAPHIC_LAYER_ORDER = 1;

			/// <summary>
			/// Layer name given to annotations without a layer when getGraphicLayers runs with
			/// modify set to true.
			/// </summary>
			private const string GRAPHIC_LAYER = "LAYER1";

			/// <summary>
			/// Tolerance used by isPolygon and closePolygon when deciding whether the first and
			/// last points coincide.
			/// </summary>
			private const double EPSILON = 0.0001;

			// the sequences of a presentation state whose items apply to the images they reference
			private static readonly int[] STATE_SEQUENCES = new int[]{0x00700001, 0x0070005A, 0x00700060, 0x00283110, 0x20500010, 0x20011065, 0x20011066, 0x20011068, 0x20011069, 0x2001106A, 0x2001106B};

			/// <summary>
			/// Rescale slopes whose magnitude is below this value are treated as zero and replaced
			/// with 1.
			/// </summary>
			public const double SLOPEPS = 1E-10;

			/// <summary>
			/// Virtual, so a subclass can change which sequences copyModules, copySequences, merge
			/// and verifyReferencedSequences walk; those loops call it again on each pass.
			/// </summary>
			public virtual int[] getStateSequences()
			{
				return SoftcopyPresentation.Provider.STATE_SEQUENCES;
			}

			/// <summary>
			/// Builds a new state for an image or frame by copying content from the first
			/// referenced state that points to it, then filling in generated defaults.
			/// </summary>
			public virtual DataNode derive(DataNode image, 
				java.util.List refstates)
			{
				// The dicom infoset is cached statically on first use and shared by all providers.
				if (SoftcopyPresentation.Provider.infoset == null && image != null)
				{
					// The first non-null image decides the infoset for every later call of any
					// provider, including merge and split.
					SoftcopyPresentation.Provider.infoset = 
                        image.infospace().
						getInfosetByPrefix("dicom");
				}
				
				if (image == null)
				{
					return null;
				}

				if (refstates == null)
				{
					// With an empty list the loop below finds nothing, referenced stays false and
					// every module is generated from the image.
					refstates = java.util.Collections.EMPTY_LIST;
				}
				
				// A frame whose parent is not an image cannot be resolved to its pixel attributes,
				// so no state is derived.
				if (isDerivedFrom(image, Dicom.Frame))
				{
					DataNode parent = image.getParent();
					if (parent == null || !isDerivedFrom(parent, Dicom.Image))
					{
						return null;
					}
				}
				
				bool referenced = false;
				// The new state starts empty in the image's infospace; everything it gets comes
				// from the copy steps and ensureNormalizedContent.
				DataNode state = (DataNode)
                    image.infospace().createDataSet(Dicom.PresentationState);
				
				java.util.Iterator iterator = refstates.iterator();
				while (iterator.hasNext())
				{
					DataNode refState = (DataNode)iterator.next();
					// Only the first matching state is used; later matches are ignored.
					if (refState != null && this.hasReference(refState, image))
					{
						// Order matters: copyModules first places flat module items at the front
						// of their sequences, then copySequences appends the referenced items
						// behind them, skipping any equal to an item already present.
						this.copyModules(refState, state);
						this.copySequences(refState, state, image);
						// Private attributes are passed with share set to true, so the derived
						// state holds the referenced state's own attribute objects rather than
						// copies.
						this.copyPrivateAttributes(refState, state);
						// This flag tells ensureNormalizedContent not to take modality, VOI or
						// presentation LUT values from the image, since the referenced state is
						// assumed to provide them.
						referenced = true;
						break;
					}
				}
				
				// getRefinementNotice returns null unless a refiner is attached to the image; when
				// one is, the notice is queued first so that ensureNormalizedContent can record in
				// it which modules it generated.
				this.ensureNormalizedContent(state, image, referenced, 
					this.getRefinementNotice(image, state));					
				
				// Graphic types are translated first, then children are moved under their parents,
				// and only then are the emptied slots removed; reversing this would shift indices
				// while children are still being collected.
				if (state.contains(Dicom.graphicAnnotationSequence))
				{
					SequenceAttribute annotations = 
						(SequenceAttribute)state.get(Dicom.graphicAnnotationSequence);
					int i;
					for (i = 0; i < annotations.size(); i++)
					{
						// Each top-level item is translated while it is still at the top level, so
						// children moved under their parents in the next loop have already been
						// translated.
						SoftcopyPresentation.Provider.translateGraphicTypes(
							annotations.get(i));
					}

					for (i = 0; i < annotations.size(); i++)
					{
						SoftcopyPresentation.Provider.collectGAChildren(
							annotations, 
							annotations.get(i));
					}
					// Walked backwards so removing an entry does not skip the one after it.
					for (i = annotations.size() - 1; i >= 0; i--)
					{
						if (annotations.get(i) == null)
						{
							annotations.remove(i);
						}
					}
				}

				// The caller owns the returned state; it is not stored anywhere by the provider.
				return state;
			}

			/// <summary>
			/// Maps overlay group numbers to plane ids 1 to 16: group 0x6000 maps to 1, 0x6002 to
			/// 2, up to 0x601E for 16.
			/// </summary>
			private static java.util.HashMap createOverlayPlaneIdsMap()
			{
				java.util.HashMap result = new java.util.HashMap();
				
				for (int i = 0; i < MAX_OVERLAY_PLANES; i++)
				{
					// i times 2 gives the even offsets 0, 2, ... 30; toHexString returns a single
					// digit for offsets below 16.
					string text = java.lang.Integer.toHexString(i * 2);
					
					// Pads the offset to two hex digits; offsets 0x10 and above are already two
					// digits and offsets 0 to 0xE need a leading zero.
					if (i < 8)
					{
						text = "0" + text;
					}
					
					// For i = 5 the text is "0a", giving "600a", key 0x600A and id 6; for i = 8
					// the text is already "10", giving 0x6010 and id 9.
					int key = java.lang.Integer.parseInt("60" + text, 16);
					
					result.put(new java.lang.Integer(key), 
						new java.lang.Integer(i + 1));
				}

				return result;
			}

			/// <summary>
			/// Reverse lookup by linear search over the 16 groups; an unknown id throws.
			/// </summary>
			public int getOverlayPlaneGroup(int id)
			{
				// Keys come in HashMap order, but each id maps from exactly one group, so the
				// order does not change the result.
				java.util.Iterator iterator = 
					SoftcopyPresentation.Provider.overlayPlaneIds.
					keySet().iterator();
				
				while (iterator.hasNext())
				{
					// Formatting the boxed key and parsing it again yields the plain int group.
					int group = int.Parse("" + iterator.next());
					if (SoftcopyPresentation.Provider.getOverlayPlaneId(group) 
						== id)
					{
						return group;
					}
				}

				throw new java.lang.IllegalArgumentException(
					"Invalid Overlay Plane ID: " + id);

			}

			/// <summary>
			/// An unknown group throws rather than returning a sentinel, so callers such as
			/// appendModule and getOverlayPlanes pass the exception on.
			/// </summary>
			private static int getOverlayPlaneId(int group)
			{
				java.lang.Integer integer = 
					(java.lang.Integer)SoftcopyPresentation.Provider.
					overlayPlaneIds.get(new java.lang.Integer(group));
				
				if (integer == null)
				{
					throw new java.lang.IllegalArgumentException(
						"Invalid Overlay Plane Group: " + group);
				}

				return integer.intValue();
			}

			/// <summary>
			/// Up to 16 overlay planes are accepted; 17 or more throws.
			/// </summary>
			private static void validateOverlaysCount(int count)
			{
				if (count > MAX_OVERLAY_PLANES)
				{
					throw new java.lang.IllegalArgumentException(
						"Number of overlays associated with an image should be less than 16.");
				}
			}

			/// <summary>
			/// Collects distinct overlay groups from 8-hex-digit tags starting with 60, so
			/// 0x60020010 yields group 0x6002.
			/// </summary>
			public java.util.ArrayList getOverlayPlaneGroups(int[] tags)
			{
				java.util.ArrayList arrayList = new java.util.ArrayList();
				
				for (int i = 0; i < tags.Length; i++)
				{
					// toHexString drops leading zeros, so only tags whose group is at least 0x1000
					// can reach eight digits; 0x60020010 becomes "60020010".
					string text = java.lang.Integer.toHexString(tags[i]);
					if (StringImpl.startsWith(text, "60") && 
						StringImpl.length(text) == 8)
					{
						// Characters two and three hold the low byte of the group, so "60020010"
						// yields "6002". Any group from 0x6000 to 0x60FF passes this test, and
						// groups outside the map later make getOverlayPlaneId throw.
						string groupText = "60" + 
							StringImpl.substring(text, 2, 4);
						java.lang.Integer group = new java.lang.Integer(
							java.lang.Integer.parseInt(groupText, 16));
						// contains on boxed Integers compares values, so each group is listed
						// once, in the order first seen.
						if (!arrayList.contains(group))
						{
							arrayList.add(group);
						}
					}
				}

				SoftcopyPresentation.Provider.validateOverlaysCount(
					arrayList.size());
				
				return arrayList;
			}

			/// <summary>
			/// A plane used as a bitmap shutter is marked hidden so it is not drawn as an overlay
			/// as well.
			/// </summary>
			private static void setOverlayVisibility(DataNode state)
			{
				// Nothing is changed unless the state has both an overlay plane sequence and a
				// display shutter sequence.
				if (!state.contains(Dicom.overlayPlaneSequence) || !state.contains(Dicom.displayShutterSequence))
				{
				}
				else
				{
					SequenceAttribute shutters = 
						(SequenceAttribute)state.get(Dicom.displayShutterSequence);
					
					SequenceAttribute overlays = 
						(SequenceAttribute)state.get(Dicom.overlayPlaneSequence);
					
					for (int i = 0; i < shutters.size(); i++)
					{
						DataSet dataSet = shutters.get(i);
						// A shutter without a shape reads as "", which is not BITMAP, so it is
						// skipped.
						string shape = dataSet.getStringAt(Dicom.shutterShape, 0, "");
						if (StringImpl.equalsIgnoreCase(shape, "BITMAP"))
						{
							// A bitmap shutter without a plane id throws instead of being skipped.
							if (!dataSet.contains(Dicom.overlayPlaneId) || 
								dataSet.get(Dicom.overlayPlaneId).size() == 0)
							{
								throw new java.lang.IllegalArgumentException(
									"Bitmap Display Shutter should have an Overlay Plane ID");
							}

							// Reads the first plane id value; the check above guarantees one is
							// present.
							int overlayId = dataSet.getIntAt(Dicom.overlayPlaneId, 0);
							
							DataSet overlayPlane = 
								SoftcopyPresentation.Provider.getOverlayPlane(
								overlayId, overlays);
							
							// A shutter naming a plane id that the overlay sequence does not hold
							// is ignored.
							if (overlayPlane != null)
							{
								overlayPlane.set(Dicom.overlayPlaneVisibility, "N");
							}
						}
					}
				}
			}

			/// <summary>
			/// mergeAllowed uses this to refuse merging a state that carries overlays in either
			/// form: as a sequence or as flat repeating-group tags.
			/// </summary>
			private bool hasOverlayPlanes(DataNode state)
			{
				bool result;
				if (state.contains(Dicom.overlayPlaneSequence))
				{
					result = true;
				}
				else
				{
					java.util.ArrayList overlayPlaneGroups = 
						this.getOverlayPlaneGroups(state.tags());
					
					result = overlayPlaneGroups.size() > 0;
				}
				return result;
			}

			/// <summary>
			/// Returns a copy of the state's overlay sequence, or builds one from the
			/// repeating-group tags of an image; planes that end up empty are dropped.
			/// </summary>
			private SequenceAttribute getOverlayPlanes(DataNode source)
			{
				SequenceAttribute result;
				if (source.contains(Dicom.overlayPlaneSequence))
				{
					// With share false the sequence is copied, so later edits by
					// appendOverlayPlanes or mergeOverlayPlanes do not change the source.
					result = (SequenceAttribute)
					this.duplicate(source.get(Dicom.overlayPlaneSequence), false);
				}
				else
				{
					java.util.ArrayList overlayPlaneGroups = 
						this.getOverlayPlaneGroups(source.tags());
					
					int size = overlayPlaneGroups.size();
					
					if (size == 0)
					{
						result = null;
					}
					else
					{
						SoftcopyPresentation.Provider.validateOverlaysCount(
							size);
						
						// One module name serves both to read the module's attribute list and to
						// create each plane item.
						string text = "OverlayPlane";
						
						ModuleDefinition moduleDefinition = 
							SoftcopyPresentation.Provider.infoset.
							getModuleDefinition(text);
						
						// The sequence is created in the source's infospace, while its items come
						// from the cached infoset.
						SequenceAttribute sequenceAttribute = 
							(SequenceAttribute)source.infospace().
							createDataAttribute(Dicom.overlayPlaneSequence);
						
						for (int i = 0; i < size; i++)
						{
							int group = 
								int.Parse("" + overlayPlaneGroups.get(i));
							
							DataSet dataSet = 
								SoftcopyPresentation.Provider.
								infoset.createDataSet(text);
							
							// The plane id is written first, from the group: group 0x6004 gives id
							// 3.
							dataSet.setAt(Dicom.overlayPlaneId, 0, 
								SoftcopyPresentation.Provider.
								getOverlayPlaneId(group));

							java.util.Iterator iterator = 
                                moduleDefinition.
								iterator();

							while (iterator.hasNext())
							{
								ModuleAttributeDefinition moduleAttributeDefinition = 
									(ModuleAttributeDefinition)iterator.next();
								
								int tag = 
									moduleAttributeDefinition.
									getAttributeDefinition().getTag();
								
								// Maps the module's tag onto the current repeating group, so each
								// plane reads its own group's attributes.
								int sourceTag = 
									convertOverlayPlaneTag(tag, group);
								
								if (source.contains(sourceTag))
								{
									DataAttribute dataAttribute = 
										this.duplicate(
										source.get(sourceTag), false);
									
									// Values are added one at a time under the module tag, so a
									// multi-valued attribute keeps all its values.
									for (int j = 0; j < dataAttribute.size(); j++)
									{
										dataSet.add(tag, dataAttribute.getAt(j));
									}
								}
							}

							if (dataSet.size() != 0)
							{
								sequenceAttribute.add(dataSet);
							}
						}

						result = sequenceAttribute;
					}
				}

				return result;
			}

			private static DataSet getOverlayPlane(int id, 
				SequenceAttribute overlays)
			{
				// A null or empty sequence yields null without throwing.
				if (overlays == null || overlays.size() == 0)
				{
					return null;
				}

				for (int i = 0; i < overlays.size(); i++)
				{
					DataSet dataSet = overlays.get(i);
					// Every item checked before the match must carry a plane id; the first item
					// without one throws, even if a later item would have matched.
					if (!dataSet.contains(Dicom.overlayPlaneId) || 
						dataSet.get(Dicom.overlayPlaneId).size() == 0)
					{
						throw new java.lang.IllegalArgumentException(
							"Each overlay should have Overlay Plane ID");
					}

					// Returns the first item with the id; later items with the same id are never
					// reached.
					if (id == dataSet.getIntAt(Dicom.overlayPlaneId, 0))
					{
						return dataSet;
					}
				}

				return null;
			}

			/// <summary>
			/// A plane is usable only with an id and a bit position below the image's bits
			/// allocated; a missing bit position also rejects it.
			/// </summary>
			private static bool isValid(DataSet image, DataSet overlayPlane)
			{
				// The default of -1 marks a missing id, since valid ids start at 1.
				int overlayId = overlayPlane.getIntAt(Dicom.overlayPlaneId, 0, -1);
				
				if (overlayId < 0)
				{
					SoftcopyPresentation.Provider.logger.
						error("The Overlay Plane Id is missing");
					return false;
				}

				int bitPosition = 
					overlayPlane.getIntAt(Dicom.overlayBitPosition, 0, -1);
				
				if (bitPosition >= 0)
				{
					// With bits allocated 16, bit positions 0 to 15 pass and 16 fails. A missing
					// bits allocated defaults to -1, so every plane with a bit position is then
					// rejected.
					int bitsAllocated = image.getIntAt(Dicom.bitsAllocated, 0, -1);
					if (bitPosition >= bitsAllocated)
					{
						SoftcopyPresentation.Provider.logger.
							error(
							"The Overlay Bit Position [" + bitPosition + 
							"] for Overlay Plane with group [" + overlayId + 
							"] falls out of valid range (0-" + (bitsAllocated - 1) + 
							")");
						
						return false;
					}
				}
				else
				{
					SoftcopyPresentation.Provider.logger.
						error(
						"The Overlay Bit Position is missing - ignore Overlay Plane with group " + 
						overlayId);
					
					return false;
				}

				return true;
			}

			/// <summary>
			/// Adds the image's valid overlay planes to the state and records each plane against
			/// the image so that it can be found from the image later.
			/// </summary>
			private void appendOverlayPlanes(DataNode image, DataNode state)
			{
				// Planes come from the image's own overlay sequence if it has one, otherwise from
				// its flat repeating-group tags.
				SequenceAttribute overlayPlanes = 
					this.getOverlayPlanes(image);
				
				if (overlayPlanes == null || overlayPlanes.size() == 0)
				{
				}
				else
				{
					// Whether the state already had overlays decides the per-plane path below: add
					// a new plane, or fill an existing one.
					bool existing = false;
					SequenceAttribute sequenceAttribute;
					if (state.contains(Dicom.overlayPlaneSequence))
					{
						sequenceAttribute = (SequenceAttribute)
							state.get(Dicom.overlayPlaneSequence);
						
						existing = true;
					}
					else
					{
						sequenceAttribute = (SequenceAttribute)
                            state.infospace().
							createDataAttribute(Dicom.overlayPlaneSequence);
						
						// The new sequence is attached to the state at once, which is why it must
						// be removed again below if no plane is added.
						state.set(sequenceAttribute);
					}

					for (int i = 0; i < overlayPlanes.size(); i++)
					{
						DataSet dataSet = overlayPlanes.get(i);
						if (!SoftcopyPresentation.Provider.isValid(image, 
							dataSet))
						{
							continue;
						}

						int overlayId = dataSet.getIntAt(Dicom.overlayPlaneId, 0);
						DataSet overlay;
						// New planes get a layer named from their id, for example LAYER3 for id 3.
						if (!existing)
						{
							// The plane is copied before the layer is set, so the layer name is
							// written only into the state's item.
							overlay = (DataSet)dataSet.copy();
							string str = "LAYER" + overlayId;
							overlay.set(Dicom.overlayActivationLayer, str);
							sequenceAttribute.add(overlay);
						}
						else
						{
							overlay = SoftcopyPresentation.Provider.
								getOverlayPlane(overlayId, sequenceAttribute);
							
							if (overlay == null)
							{
								// When the state already has overlays, an image plane with no
								// matching id in the state is skipped, not added.
								continue;
							}
							
							// An existing plane that already holds this attribute is left as it is
							// rather than overwritten from the image.
							if (overlay.contains(Dicom.overlayRows))
							{
								continue;
							}
							
							java.util.Iterator iterator = dataSet.iterator();
							
							while (iterator.hasNext())
							{
								DataAttribute dataAttribute = 
									(DataAttribute)iterator.next();
								
								// Each image attribute replaces the state plane's attribute of the
								// same tag; share false gives the state its own copy.
								overlay.set(this.duplicate(
									dataAttribute, false));
							}
						}

						// A plane without its own overlay data is tied to the image through
						// aspects: the plane records the image as its referenced image, and the
						// image keeps a list of such planes under the overlay sequence key.
						if (!overlay.contains(Dicom.overlayData))
						{
							overlay.aspects(overlay).
								set(Dicom.referencedImageSequence, image);
							
							if (!image.aspects(image).contains(Dicom.overlayPlaneSequence))
							{
                                // The list is created on the first such plane, with an initial
                                // capacity of 4.
                                image.aspects(image).set(
									Dicom.overlayPlaneSequence, new java.util.ArrayList(4));
							}
							
							java.util.List list = (java.util.List)
                                image.aspects(image).get(Dicom.overlayPlaneSequence);
							
							list.add(overlay);
						}
					}

					// An overlay sequence created here that received no valid plane is removed
					// again.
					if (sequenceAttribute.size() == 0)
					{
                        state.remove(Dicom.overlayPlaneSequence);
					}
				}
			}

			/// <summary>
			/// Copies overlay planes into the destination, skipping duplicates; the combined count
			/// must stay within 16.
			/// </summary>
			private void copyOverlayPlanes(DataNode source, DataNode dest, 
				int seqTag)
			{
				// Reads the source's overlay planes in whichever form it holds them, copied so the
				// source is not changed.
				SequenceAttribute overlayPlanes = 
					this.getOverlayPlanes(source);
				
				if (overlayPlanes == null || overlayPlanes.size() == 0)
				{
				}
				else
				{
					SequenceAttribute sequenceAttribute;
					if (dest.contains(seqTag))
					{
						sequenceAttribute = 
							(SequenceAttribute)dest.get(seqTag);
						
						// The check adds both counts before duplicates are skipped: 10 existing
						// planes plus 7 from the source throws, even if some of the 7 are already
						// present.
						SoftcopyPresentation.Provider.validateOverlaysCount(
							dest.get(seqTag).size() + overlayPlanes.size());
					}
					else
					{
						sequenceAttribute = 
							(SequenceAttribute)dest.infospace().
							createDataAttribute(seqTag);
						
						dest.set(sequenceAttribute);
					}

					for (int i = 0; i < overlayPlanes.size(); i++)
					{
						DataSet item = overlayPlanes.get(i);
						// Duplicates are found by content equality through Provider.contains.
						if (!this.contains(sequenceAttribute, item))
						{
							sequenceAttribute.add(item);
						}
					}
				}
			}

			/// <summary>
			/// Builds a module item from the source's flat attributes and puts it at the front of
			/// the destination sequence, followed by the source's own sequence items.
			/// </summary>
			private void appendModule(DataNode source, DataNode dest, 
				int seqTag, string moduleName)
			{
				// Reads the module definition from the cached infoset, so derive must have set it
				// first.
				ModuleDefinition moduleDefinition = 
					SoftcopyPresentation.Provider.infoset.
					getModuleDefinition(moduleName);
				
				DataSet dataSet = 
					SoftcopyPresentation.Provider.infoset.
					createDataSet(moduleName);

				java.util.Iterator iterator = 
                    moduleDefinition.iterator();
				
				while (iterator.hasNext())
				{
					ModuleAttributeDefinition moduleAttributeDefinition = 
						(ModuleAttributeDefinition)iterator.next();
					
					int tag = 
						moduleAttributeDefinition.getAttributeDefinition().
						getTag();
					
					// Only attributes the source holds as flat attributes are copied into the
					// module item; everything else is left out.
					if (!source.contains(tag))
					{
					}
					else
					{
						
						dataSet.set(this.duplicate(
							source.get(tag), false));
					}
				}
				
				// A bitmap shutter refers to its overlay by group number, which is converted to
				// the plane id used inside the item.
				if (StringImpl.equals(moduleName, "DisplayShutter") && 
					source.contains(Dicom.shutterOverlayGroup) && 
					source.get(Dicom.shutterOverlayGroup).size() > 0)
				{
					// A shutter overlay group of 0x6004 becomes plane id 3 in the item; a group
					// outside the map throws.
					int group = source.getIntAt(Dicom.shutterOverlayGroup, 0);
					dataSet.setAt(Dicom.overlayPlaneId, 0, 
						SoftcopyPresentation.Provider.getOverlayPlaneId(group));
				}

				// When the source has no flat attributes for the module, nothing is copied,
				// including the source's own sequence items for this tag.
				if (dataSet.size() == 0)
				{
				}
				else
				{
					SequenceAttribute sequenceAttribute;
					if (source.contains(seqTag))
					{
						// The source sequence is copied so inserting the module item does not
						// change the source.
						sequenceAttribute = (SequenceAttribute)
							this.duplicate(source.get(seqTag), false);
					}
					else
					{
						sequenceAttribute = (SequenceAttribute)
                            source.infospace().
							createDataAttribute(seqTag);
					}

					// The flat module item goes first, ahead of the source's sequence items.
					sequenceAttribute.insert(0, dataSet);
					
					if (!dest.contains(seqTag))
					{
						dest.set(sequenceAttribute);
					}
					else
					{
						SequenceAttribute destSequence = 
							(SequenceAttribute)dest.get(seqTag);
						
						// Items are inserted at the same positions so the flat module item stays
						// first.
						for (int j = 0; j < sequenceAttribute.size(); j++)
						{
							if (!this.contains(destSequence, 
								sequenceAttribute.get(j)))
							{
								// Items not yet present go in at their position in the combined
								// sequence, so they keep their source order when none is skipped.
								destSequence.insert(j, 
									sequenceAttribute.get(j));
							}
						}
					}
				}
			}

			/// <summary>
			/// Copies either the LUT sequence or the shape; if the other form is already in the
			/// state, nothing is copied and a warning is logged.
			/// </summary>
			private void copyPresentationLUT(DataNode source, DataNode state)
			{
				// The two tags stand for the two forms of presentation LUT: a LUT sequence or a
				// named shape.
				int tag = Dicom.presentationLutSequence;
				int tag2 = Dicom.presentationLutShape;
				// A source with neither form leaves the state unchanged.
				if (!source.contains(tag) && !source.contains(tag2))
				{
				}
				else if ((source.contains(tag) && state.contains(tag2)) || 
					(source.contains(tag2) && state.contains(tag)))
				{
					SoftcopyPresentation.Provider.logger.
						warn(
						"Only one of the Presentation LUT Sequence or Shape can be presented.");
				}
				else
				{
					if (source.contains(tag))
					{
						// An existing LUT sequence in the state is kept, and the return also skips
						// the shape branch below, so a source carrying both forms adds no shape in
						// this case.
						if (state.contains(tag))
						{
							return;
						}

						SequenceAttribute sequenceAttribute = (SequenceAttribute)
							this.duplicate(source.get(tag), false);
						
						// Descriptors are rewritten as short values before use.
						SoftcopyPresentation.Provider.updateLutDescriptor(
							sequenceAttribute);
						
						state.set(sequenceAttribute);
					}

					if (source.contains(tag2))
					{
						// A shape equal to the one already in the state, or a state with no shape,
						// takes the source's shape; only a different shape logs a warning.
						if (state.contains(tag2) && 
							!StringImpl.equals(state.getStringAt(tag2, 0, ""), 
							source.getStringAt(tag2, 0, "")))
						{
							SoftcopyPresentation.Provider.logger.
								warn(
								"Only one of Presentation LUT Shape can be applied.");
						}
						else
						{
							// share true hands over the source's own shape attribute rather than a
							// copy.
							state.set(
								this.duplicate(source.get(tag2), true));
						}
					}
				}
			}

			/// <summary>
			/// Only one source form is allowed; a source carrying both forms or clashing with the
			/// state is rejected with a warning.
			/// </summary>
			private void copyModalityLUT(DataNode source, DataNode state)
			{
				// The intercept stands for the rescale form of the modality transform; slope and
				// type are only read once it is present.
				int tag = Dicom.modalityLutSequence;
				int tag2 = Dicom.rescaleIntercept;
				if (!source.contains(tag) && !source.contains(tag2))
				{
				}
				else if ((source.contains(tag) && state.contains(tag2)) || 
					(source.contains(tag2) && state.contains(tag)) || 
					(source.contains(tag) && source.contains(tag2)))
				{
					SoftcopyPresentation.Provider.logger.
						warn(
						"Only one of the Modality LUT Sequence or Rescale Intercept can be presented.");
				}
				else
				{
					// One ModalityGLTrafo item collects either the LUT sequence or intercept,
					// slope and type.
					DataSet dataSet = state.infospace().
						createDataSet(Dicom.ModalityGLTrafo);
					
					if (source.contains(tag))
					{
						SequenceAttribute sequenceAttribute = 
							(SequenceAttribute)
							this.duplicate(source.get(tag), false);
						
						SoftcopyPresentation.Provider.updateLutDescriptor(
							sequenceAttribute);
						
						dataSet.set(sequenceAttribute);
					}
					else if (source.contains(tag2))
					{
						// The intercept, slope and type are the source's own attribute objects,
						// since share is true.
						dataSet.set(this.duplicate(
							source.get(tag2), true));
						
						// Intercept without slope and type is logged and dropped before anything
						// reaches the state.
						if (!source.contains(Dicom.rescaleSlope) || 
							!source.contains(Dicom.rescaleType))
						{
							SoftcopyPresentation.Provider.logger.
								warn(
								"Rescale Slope and Rescale Type are required if Rescale Intercept is present");
							return;
						}
						
						dataSet.set(this.duplicate(
							source.get(Dicom.rescaleSlope), true));
						
						dataSet.set(this.duplicate(
							source.get(Dicom.rescaleType), true));
					}

					// The item is empty only when neither branch added anything; an empty item is
					// not stored.
					if (dataSet.size() == 0)
					{
					}
					else
					{
						SequenceAttribute modalitySequence;
						if (!state.contains(Dicom.modalityGlTrafoSequence))
						{
							modalitySequence = (SequenceAttribute)
                                state.infospace().
								createDataAttribute(Dicom.modalityGlTrafoSequence);
							
							state.set(modalitySequence);
						}
						else
						{
							modalitySequence = (SequenceAttribute)
								state.get(Dicom.modalityGlTrafoSequence);
						}

						// Duplicates are tested with the sequence's own contains here, not with
						// Provider.contains as in the other copy paths.
						if (!modalitySequence.contains(dataSet))
						{
							modalitySequence.add(dataSet);
						}
					}
				}
			}

			/// <summary>
			/// Copies module content per state sequence; sequences not named in either switch are
			/// left for copySequences.
			/// </summary>
			public virtual void copyModules(DataNode source, DataNode dest)
			{
				// getStateSequences is called again on each pass, so an override should return the
				// same array every time.
				for (int i = 0; i < this.getStateSequences().Length; i++)
				{
					int seqTag = this.getStateSequences()[i];
					// Shutters and spatial transforms are kept flat in the source and rebuilt into
					// sequences; continue skips the remaining checks.
					switch (seqTag)
					{
					case Dicom.displayShutterSequence:
						this.appendModule(source, dest, seqTag, 
							"DisplayShutter");
						
						continue;
					case Dicom.spatialTransformationSequence:
						this.appendModule(source, dest, seqTag, 
							"SpatialTransformation");
						
						continue;
					}

					switch (seqTag)
					{
					case Dicom.overlayPlaneSequence:
						// Overlay planes already held as a sequence are copied by copySequences,
						// so only the flat repeating-group form is handled here.
						if (!source.contains(Dicom.overlayPlaneSequence))
						{
							this.copyOverlayPlanes(
								source, dest, seqTag);
						}
						
						continue;
					case Dicom.presentationLutSequence:
						this.copyPresentationLUT(
							source, dest);
						
						continue;
					}

					// Any other sequence needs no module work here and falls through.
					if (seqTag != Dicom.modalityGlTrafoSequence)
					{
					}
					else
					{
						this.copyModalityLUT(
							source, dest);
					}
				}
			}

			/// <summary>
			/// Copies private attributes apart from the state sequences and the reference
			/// attributes listed, which are rebuilt separately.
			/// </summary>
			private void copyPrivateAttributes(DataNode source, DataNode dest)
			{
				// The tag list is read once, before any attribute is added to dest.
				int[] tagList = source.tags();
				foreach (int tag in tagList)
				{
					// Bit 16 of the tag marks an odd group; state sequences and the reference
					// attributes are excluded because other steps rebuild them.
					if (SoftcopyPresentation.Provider.isPrivate(tag) && 
						!SoftcopyPresentation.Provider.contains(
						this.getStateSequences(), tag) && 
						tag != Dicom.referencedPseudoSeriesSequence && 
						tag != Dicom.referencedSeriesSequence && 
						tag != Dicom.imageRotationOffset)
					{
						// share true hands over the source's own attribute object, so the two
						// states refer to the same private attribute.
						dest.set(this.duplicate(source.get(tag), true));
					}
				}
			}

			/// <summary>
			/// With share true the same attribute object is reused instead of copied, so later
			/// changes show up in both owners.
			/// </summary>
			public virtual DataAttribute duplicate(DataAttribute source, 
				bool share)
			{
				DataAttribute result = !share ? 
					(DataAttribute)source.copy() : source;
				
				return result;
			}

			public virtual void copySequences(DataNode source, DataNode state, 
				DataNode image)
			{
				// -1 means the node is not a frame; getIntAt throws no default here, so a frame
				// must carry a frame number.
				int frameNumber = -1;
				if (SoftcopyPresentation.Provider.isDerivedFrom(image, Dicom.Frame))
				{
					frameNumber = image.getIntAt(Dicom.frameNumber, 0);
					image = image.getParent();
				}
				
				string instanceUid = 
					(string)image.getAt(Dicom.sopInstanceUid, 0, "");

				// A missing pixel representation defaults to 0 (unsigned), which leaves LUT
				// descriptors as they are.
				int pixelRepresentation = image.getIntAt(Dicom.pixelRepresentation, 0, 0);
				// An instance number of -1 means a pseudo reference matches only when its own
				// instance number is missing or -1.
				this.copySequences(
					source, state, instanceUid, frameNumber, 
					pixelRepresentation, -1);
			}

			private void copySequences(DataNode source, DataNode state, 
				int instanceNumber)
			{
				// Used by split for pseudo images: no UID and no frame, and a pixel representation
				// of -1, which counts as non-zero, so VOI LUT descriptors are rewritten.
				this.copySequences(source, state, "", -1, -1, 
					instanceNumber);
			}

			/// <summary>
			/// Copies every item of the remaining sequences that references the image, frame or
			/// pseudo image, or that references nothing; the references are removed from the copy.
			/// </summary>
			private void copySequences(DataNode source, DataNode state, 
				string instanceUid, int frameNumber, int pixelRepresentation, 
				int instanceNumber)
			{
				for (int i = 0; i < this.getStateSequences().Length; i++)
				{
					int seqTag = this.getStateSequences()[i];
					// These sequences are built by copyModules, so copying them here as well would
					// duplicate their items.
					if (seqTag == Dicom.displayShutterSequence || seqTag == Dicom.spatialTransformationSequence || 
						seqTag == Dicom.modalityGlTrafoSequence)
					{
						continue;
					}

					// get returns null for a missing tag, which the check below relies on.
					SequenceAttribute sequenceAttribute = 
						(SequenceAttribute)source.get(seqTag);
					
					if (sequenceAttribute == null)
					{
						continue;
					}

					for (int j = 0; j < sequenceAttribute.size(); j++)
					{
						DataSet dataSet = sequenceAttribute.get(j);
						// Null slots, such as those left by collectGAChildren, are skipped.
						if (dataSet == null)
						{
							continue;
						}

						bool referenced = false;
						
						SequenceAttribute imageRefs =
							(SequenceAttribute)
							dataSet.get(Dicom.referencedImageSequence);
						
						SequenceAttribute pseudoImageRefs =
							(SequenceAttribute)
							dataSet.get(Dicom.referencedPseudoImageSequence);
						
						java.util.Iterator iterator;
						// Items without any references apply to every image.
						if (this.isEmptySequence(imageRefs) 
							&& this.isEmptySequence(pseudoImageRefs))
						{
							referenced = true;
						}
						else
						{
							// An item matches through an image reference with the same instance
							// UID and, for a frame, a frame list containing the frame or no frame
							// list.
							if (imageRefs != null)
							{
								iterator = imageRefs.iterator();

								while (iterator.hasNext())
								{
									DataSet imageRef =
										(DataSet)iterator.next();
                                    
                                    if (imageRef == null)
									{
									}
									else
									{
										if (!StringImpl.equals(
											instanceUid, 
											imageRef.getAt(Dicom.referencedSopInstanceUid, 0, null)))
                                        {
                                            // This continue moves to the next reference of the
                                            // same item, not to the next item.
                                            continue;
                                        }
                                        
										// A frame list restricts the item to those frames; without
										// a list it applies to all frames.
										if (frameNumber >= 0 && 
											imageRef.contains(Dicom.referencedFrameNumber))
										{
											DataAttribute frames =
												imageRef.get(Dicom.referencedFrameNumber);

											if (!frames.contains(
												new java.lang.Integer(frameNumber)))
                                            {
                                                continue;
                                            }
                                        }
                                        referenced = true;
                                        break;
									}
                                }
                            }

							// Pseudo references match on instance number alone; there is no series
							// check at this level.
							if (pseudoImageRefs != null)
							{
								iterator = pseudoImageRefs.iterator();
								while (iterator.hasNext())
								{
									DataSet pseudoImageRef = 
										(DataSet)iterator.next();
                                    
                                    if (pseudoImageRef == null)
									{
									}
									else if (pseudoImageRef.getIntAt(
										Dicom.instanceNumber, 0, -1) == instanceNumber)
                                    {
                                        referenced = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!referenced)
                        {
                            continue;
                        }
                        // The copy keeps the source untouched while its references are removed.
                        DataSet item = 
							(DataSet)dataSet.copy();
                        
                        // References are removed because the new state covers one image only, so
                        // every copied item applies to the whole state.
                        if (item.contains(Dicom.referencedImageSequence))
                        {
                            item.remove(Dicom.referencedImageSequence);
                        }
                        if (item.contains(Dicom.referencedPseudoImageSequence))
                        {
                            item.remove(Dicom.referencedPseudoImageSequence);
                        }
                        // Descriptors are normalised only for signed pixel data.
                        if (pixelRepresentation != 0)
                        {
							if (seqTag == Dicom.softcopyVoiLutSequence && 
								item.contains(Dicom.voiLutSequence))
                            {
                                SequenceAttribute voiLut =
									(SequenceAttribute)item.get(Dicom.voiLutSequence);
                                
								SoftcopyPresentation.Provider.updateLutDescriptor(
										voiLut);
                            }
							if (seqTag == Dicom.modalityGlTrafoSequence && 
								item.contains(Dicom.modalityLutSequence))
                            {
                                SequenceAttribute modalityLut = 
									(SequenceAttribute)item.get(Dicom.modalityLutSequence);
                                
								SoftcopyPresentation.Provider.updateLutDescriptor(
										modalityLut);
                            }
                        }
                        SequenceAttribute destSequence;
                        // The destination sequence is created only when the first matching item
                        // arrives, so sequences with no match never appear in the state.
                        if (!state.contains(seqTag))
                        {
                            destSequence =
								(SequenceAttribute)
                                state.infospace().createDataAttribute(seqTag);
							
                            state.set(destSequence);
                        }
                        else
                        {
                            destSequence = (SequenceAttribute)state.get(seqTag);
                        }
                        // Content duplicates are skipped, so two source items that differ only in
                        // their references collapse into one.
                        if (!this.contains(
							destSequence, item))
                        {
                            destSequence.add(item);
                        }
                    }
                }
            }

			public virtual bool isEmptySequence(SequenceAttribute att)
			{
				return att == null || att.size() == 0;
			}

			/// <summary>
			/// Removes graphic layers that no annotation, overlay plane or curve uses; layers
			/// without a name are kept.
			/// </summary>
			private static void validateGraphicLayers(DataNode state)
			{
				// Nothing changes unless the state has layers and at least one of annotations,
				// overlays or curves that could use them.
				if (!state.contains(Dicom.graphicLayerSequence) || 
					(!state.contains(Dicom.graphicAnnotationSequence) && 
					!state.contains(Dicom.overlayPlaneSequence) && 
					!state.contains(Dicom.curveSequence)))
				{
				}
				else
				{
					// modify false leaves annotations without a layer untouched and simply leaves
					// them out of the list.
					java.util.ArrayList graphicLayers = 
						SoftcopyPresentation.Provider.getGraphicLayers(
						(SequenceAttribute)state.get(Dicom.graphicAnnotationSequence), false);
					
					java.util.ArrayList overlayPlaneLayers = 
						SoftcopyPresentation.Provider.getOverlayPlaneLayers(state);
					
					java.util.ArrayList curveLayers = 
						SoftcopyPresentation.Provider.getCurveLayers(state);
					
					// When all three lists are null, for example when every user lacks a layer
					// name, no layer is removed.
					if (graphicLayers != null || overlayPlaneLayers != null || 
						curveLayers != null)
					{
						java.util.ArrayList arrayList = new java.util.ArrayList();
						SequenceAttribute sequenceAttribute = 
							(SequenceAttribute)state.get(Dicom.graphicLayerSequence);
						
						for (int i = 0; i < sequenceAttribute.size(); i++)
						{
							DataSet dataSet = sequenceAttribute.get(i);
							string layer = 
								dataSet.getStringAt(Dicom.graphicLayer, 0, null);
							
							if (layer == null)
							{
							}
							else if (graphicLayers == null || 
									 !graphicLayers.contains(layer))
							{
								if (overlayPlaneLayers == null || 
									!overlayPlaneLayers.contains(layer))
								{
									if (curveLayers == null || 
										!curveLayers.contains(layer))
									{
										// A named layer is collected for removal only when none of
										// the three lists contains it.
										arrayList.add(dataSet);
									}
								}
							}
						}

						// Removal is by index of each collected item, so entries that compare
						// equal go in order of appearance.
						for (int j = 0; j < arrayList.size(); j++)
						{
							int index =
                                sequenceAttribute.indexOf(
								arrayList.get(j));
							
                            // The index is looked up afresh each time, because every removal
                            // shifts the items after it.
                            sequenceAttribute.remove(index);
						}
					}
				}
			}

			/// <summary>
			/// Rewrites descriptors as shorts without re-estimating the bit depth.
			/// </summary>
			public static void updateLutDescriptor(SequenceAttribute seq)
			{
				SoftcopyPresentation.Provider.updateLutDescriptor(
					seq, false);
			}

			/// <summary>
			/// Rewrites each LUT descriptor as a three-short value; with rescale a 16-bit depth is
			/// re-estimated from the LUT data.
			/// </summary>
			public static void updateLutDescriptor(SequenceAttribute seq, 
				bool rescale)
			{
				// Items without a descriptor, or with an empty one, are left unchanged.
				for (int i = 0; i < seq.size(); i++)
				{
					DataSet dataSet = seq.get(i);
					DataAttribute dataAttribute = 
						dataSet.get(Dicom.lutDescriptor);
					
					if (dataAttribute == null || dataAttribute.size() == 0)
					{
					}
					else
					{
						ShortAttribute shortAttribute = (ShortAttribute)
                            dataSet.infospace().createDataAttribute(
								Dicom.lutDescriptor, 2);
						
						// The first two descriptor values are copied unchanged.
						shortAttribute.setAt(0, dataAttribute.getAt(0));
						shortAttribute.setAt(1, dataAttribute.getAt(1));
						
						// Read before the set below, so the depth still comes from the original
						// descriptor.
						int bitDepth = dataSet.getIntAt(Dicom.lutDescriptor, 2);
						
						// Only a 16-bit descriptor is re-estimated, and only when rescale is
						// requested.
						if (bitDepth == 16 && rescale)
						{
							short[] lutData = 
								(short[])dataSet.get(Dicom.lutData).toArray();
							
							bitDepth = SoftcopyPresentation.Provider.getEncodedBitDepth(
								lutData, bitDepth);
						}

						shortAttribute.setAt(2, new java.lang.Integer(bitDepth));
						dataSet.set(shortAttribute);
					}
				}
			}

			/// <summary>
			/// Picks the smallest even depth from 10 to 16 that fits the largest entry: a largest
			/// value of 3000 lies between 2^10 and 2^12 and gives 12. Values exactly on a power of
			/// two or at most 256 keep the original depth.
			/// </summary>
			public static int getEncodedBitDepth(short[] lutData, 
				int origBitDepth)
			{
				int result;
				if (lutData == null || lutData.Length == 0)
				{
					result = origBitDepth;
				}
				else
				{
					// The largest value is taken over signed shorts, so entries stored above 32767
					// read as negative and never become the maximum.
					short maxValue = lutData[0];
					for (int i = 1; i < lutData.Length; i++)
					{
						if (lutData[i] > maxValue)
						{
							maxValue = lutData[i];
						}
					}

					int bitDepth = origBitDepth;
					// The ranges tried are (256, 1024), (1024, 4096), (4096, 16384) and (16384,
					// 65536), with strict bounds: a largest value of 1000 gives 10 and 20000 gives
					// 16.
					for (int j = 8; j <= 14; j += 2)
					{
						if (maxValue > 
							Math.Pow(2.0, j) &&
                            maxValue < 
							Math.Pow(2.0, j + 2))
						{
							bitDepth = j + 2;
							break;
						}
					}

					result = bitDepth;
				}

				return result;
			}

			private static bool isDerivedFrom(DataSet obj, string name)
			{
				bool result;
				// A null data set is never derived from anything.
				if (obj == null)
				{
					result = false;
				}
				else
				{
					result = obj.definition().isDerivedFrom(
                        obj.infospace().getDataSetDefinition(name));
				}

				return result;
			}

			/// <summary>
			/// A state without a series sequence applies to every image; otherwise the image's
			/// series and instance must be listed, and its frame too when frames are listed.
			/// </summary>
			public bool hasReference(DataNode state, DataNode image)
			{
				// A null state or image never references anything.
				if (state == null || image == null)
				{
					return false;
				}

				SequenceAttribute seriesSequence = 
					(SequenceAttribute)state.get(Dicom.referencedSeriesSequence);
				
				if (seriesSequence == null)
				{
					return true;
				}

				// For a frame, the frame number is kept and the image above it is checked instead.
				int frameNumber = -1;
				if (SoftcopyPresentation.Provider.isDerivedFrom(
					image, Dicom.Frame))
				{
					frameNumber = image.getIntAt(Dicom.frameNumber, 0);
					image = image.getParent();
				}
				
				// The node being checked must be an image, and it must sit under a parent that
				// supplies the series UID.
				if (image == null || 
					!SoftcopyPresentation.Provider.isDerivedFrom(
					image, Dicom.Image))
				{
					return false;
				}

				DataNode parent = image.getParent();
				if (parent == null)
				{
					return false;
				}

				string sopInstanceUid = 
					(string)image.getAt(Dicom.sopInstanceUid, 0, null);
				
				// An image without an instance UID cannot be matched, so it is not referenced.
				if (sopInstanceUid == null)
				{
					return false;
				}

				string seriesUid = 
					(string)parent.getAt(Dicom.seriesInstanceUid, 0, null);
				
				if (seriesUid == null)
				{
					return false;
				}

				java.util.Iterator iterator = seriesSequence.iterator();
				
				while (iterator.hasNext())
				{
					DataSet dataSet = (DataSet)iterator.next();
					if (dataSet == null)
					{
						continue;
					}

					// Only series items with the image's series UID are searched for the image.
					if (!StringImpl.equals(seriesUid, 
						dataSet.getAt(Dicom.seriesInstanceUid, 0, null)))
					{
						continue;
					}

					SequenceAttribute imageRefs = 
						(SequenceAttribute)dataSet.get(
						Dicom.referencedImageSequence);
					
					// A series item with no image list references no image; the search goes on
					// with the next series.
					if (imageRefs == null || 
						imageRefs.size() == 0)
					{
						continue;
					}

					java.util.Iterator iterator2 = imageRefs.iterator();

					while (iterator2.hasNext())
					{
						DataSet imageRef =
							(DataSet)iterator2.next();
                        if (imageRef == null)
                        {
                            continue;
                        }
                        if (!StringImpl.equals(
							sopInstanceUid, 
							imageRef.getAt(
							Dicom.referencedSopInstanceUid, 0,
                            null)))
                        {
                            continue;
                        }
						
						// With no frame list on the reference, every frame of the image matches.
						if (frameNumber >= 0 && 
							imageRef.contains(
							Dicom.referencedFrameNumber))
                        {
							DataAttribute frames =
								imageRef.get(Dicom.referencedFrameNumber);
							
							if (!frames.contains(
								new java.lang.Integer(frameNumber)))
							{
								continue;
							}
                        }
                        // The first matching reference decides; the remaining references are not
                        // read.
                        return true;
                    }
                }

                return false;
            }

			/// <summary>
			/// Flattens the series references into one reference per image, or one per listed
			/// frame.
			/// </summary>
			public java.util.List getReferences(DataNode state)
			{
				java.util.List result;
				if (state == null)
				{
					// EMPTY_LIST is the shared immutable empty list, so callers cannot add to the
					// result in the cases without references.
					result = java.util.Collections.EMPTY_LIST;
				}
				else
				{
					SequenceAttribute sequenceAttribute = 
						(SequenceAttribute)state.get(Dicom.referencedSeriesSequence);
					
					if (sequenceAttribute == null)
					{
						result = java.util.Collections.EMPTY_LIST;
					}
					else
					{
						java.util.ArrayList arrayList = new java.util.ArrayList();
						java.util.Iterator iterator = sequenceAttribute.iterator();
						
						while (iterator.hasNext())
						{
							DataSet dataSet = (DataSet)iterator.next();
							if (dataSet == null)
							{
								continue;
							}

							SequenceAttribute imageRefs = 
								(SequenceAttribute)dataSet.get(Dicom.referencedImageSequence);
							
							if (imageRefs == null || 
								imageRefs.size() == 0)
							{
								continue;
							}

							java.util.Iterator iterator2 = imageRefs.iterator();
							
							while (iterator2.hasNext())
							{
								DataSet imageRef = (DataSet)iterator2.next();
								if (imageRef == null)
								{
									continue;
								}

								string sopInstanceUid = 
									imageRef.getStringAt(Dicom.referencedSopInstanceUid, 0, null);
								
								// References without an instance UID are skipped.
								if (sopInstanceUid == null)
								{
									continue;
								}

								// A reference with frames 2 and 5 yields two SopReference entries,
								// one per frame.
								IntAttribute intAttribute = (IntAttribute)
									imageRef.get(Dicom.referencedFrameNumber);
								
								if (intAttribute == null)
								{
									arrayList.add(new SopReference(sopInstanceUid));
								}
								else
								{
									for (int i = 0; i < intAttribute.size(); i++)
									{
										arrayList.add(new SopReference(sopInstanceUid, 
											intAttribute.get(i)));
									}
								}
							}
						}

						result = arrayList;
					}
				}

				return result;
			}

			/// <summary>
			/// Returns false for the listed SOP classes, which get no generated modality transform.
			/// </summary>
			private static bool validModality(DataNode image)
			{
				// An image without a SOP class reads as "", which is not listed, so it gets a
				// modality transform.
				string sopClassUid = image.getStringAt(Dicom.sopClassUid, 0, "");
				bool listed = 
					StringImpl.equals(sopClassUid, "1.2.840.10008.5.1.4.1.1.12.1") || 
					StringImpl.equals(sopClassUid, "1.2.840.10008.5.1.4.1.1.12.2") || 
					StringImpl.equals(sopClassUid, "1.2.840.10008.5.1.4.1.1.77.1.1") || 
					StringImpl.equals(sopClassUid, "1.2.840.10008.5.1.4.1.1.77.1.2") || 
					StringImpl.equals(sopClassUid, "1.2.840.10008.5.1.4.1.1.77.1.3") || 
					StringImpl.equals(sopClassUid, "1.2.840.10008.5.1.4.1.1.77.1.4");

				return !listed;
			}

			/// <summary>
			/// Tests bit 16, so an odd group number marks a private tag.
			/// </summary>
			private static bool isPrivate(int tag)
			{
				// 0x00291010 has the odd group 0x0029, so bit 16 is set; 0x00280010 has an even
				// group and gives false.
				return (tag & 65536) > 0;
			}

			private static bool contains(int[] tags, int tag)
			{
				for (int i = 0; i < tags.Length; i++)
				{
					if (tags[i] == tag)
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Treats a missing value, or one with any zero among its values, as empty; a wrong
			/// value count is logged and counted as empty.
			/// </summary>
			private static bool isEmptyValue(DataSet image, int tag, int vm)
			{
				// A missing attribute, or one with no values, is empty without logging.
				if (!image.contains(tag) || image.get(tag).size() == 0)
				{
					return true;
				}

				DataAttribute dataAttribute = image.get(tag);
				if (dataAttribute.size() != vm)
				{
					SoftcopyPresentation.Provider.logger.
						error(
						"The attribute '" + 
						java.lang.Integer.toHexString(tag) + 
						"' should have a value multiplicity equals to '" + 
						vm + "'.");
				}
				else
				{
					// count stops at the first zero value, so it reaches vm only when every value
					// is non-zero.
					int count = 0;
					if (dataAttribute is DoubleAttribute)
					{
						double[] array = 
							(double[])image.get(tag).toArray();
						
						for (; count < vm; count++)
						{
							if (array[count] == 0.0)
							{
								break;
							}
						}
					}
					else if (dataAttribute is IntAttribute)
					{
						int[] array2 = 
							(int[])image.get(tag).toArray();
						
						for (; count < vm; count++)
						{
							if (array2[count] == 0)
							{
								break;
							}
						}
					}
					else if (dataAttribute is FloatAttribute)
					{
						float[] array3 = 
							(float[])image.get(tag).toArray();
						
						for (; count < vm; count++)
						{
							if (array3[count] == 0.0f)
							{
								break;
							}
						}
					}
					else if (dataAttribute is ShortAttribute)
					{
						short[] array4 = 
							(short[])image.get(tag).toArray();
						
						for (; count < vm; count++)
						{
							if (array4[count] == 0)
							{
								break;
							}
						}
					}
					else
					{
						SoftcopyPresentation.Provider.logger.
							info(
							"SoftcopyPresentation: isEmptyValue(): The attribute format is not supported.");
						
						// An attribute type not handled here is treated as not empty.
						return false;
					}

					// A pixel spacing of 0.5 and 0.0 stops the count at 1, which is not 2, so the
					// value counts as empty.
					if (count == vm)
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Each LUT item needs a three-value descriptor and non-empty data.
			/// </summary>
			private static bool isValidLUTSequence(DataNode image, int tag)
			{
				// A missing sequence is invalid; an empty sequence passes, because the loop checks
				// nothing.
				if (!image.contains(tag))
				{
					return false;
				}

				SequenceAttribute sequenceAttribute = 
					(SequenceAttribute)image.get(tag);
				
				for (int i = 0; i < sequenceAttribute.size(); i++)
				{
					DataSet dataSet = sequenceAttribute.get(i);
					DataAttribute dataAttribute = 
						dataSet.get(Dicom.lutDescriptor);
					
					// A descriptor must hold exactly three values.
					if (dataAttribute == null || dataAttribute.size() != 3)
					{
						return false;
					}

					dataAttribute = dataSet.get(Dicom.lutData);
					if (dataAttribute == null || dataAttribute.size() == 0)
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Fills each presentation module the state still lacks with defaults derived from the
			/// image, and records in the notice which modules were generated so they can be rebuilt
			/// after refinement.
			/// </summary>
			private void ensureNormalizedContent(DataNode state, 
				DataNode image, bool hasPresentationState, 
				SoftcopyPresentation.Provider.RefinementNotice notice)
			{
				// A null image or state leaves the state unchanged and the notice untouched.
				if (image == null || state == null)
				{
					return;
				}

				// Frames are normalised to their parent image because pixel attributes live on the
				// image.
				if (SoftcopyPresentation.Provider.isDerivedFrom(image, Dicom.Frame))
				{
					image = image.getParent();
					if (image == null || 
						!SoftcopyPresentation.Provider.isDerivedFrom(image, Dicom.Image))
					{
						return;
					}
				}
				
				// New module items are created in the state's infospace.
				Infospace infospace = state.infospace();
				// Whether a referenced state was applied is kept so the refinement rebuild repeats
				// the same choice.
				if (notice != null)
				{
					notice.isReferenced = hasPresentationState;
				}
				
				// These identity defaults (intercept 0, slope 1, type US) are what a referenced
				// state gets when it lacks a modality transform.
				string rescaleType = "US";
				
				double rescaleIntercept = 0.0;
				double rescaleSlope = 1.0;
				
				// Only the first item of the modality sequence is read or written.
				DataSet dataSet = (DataSet)state.getAt(
					Dicom.modalityGlTrafoSequence, 0, null);
				
				SequenceAttribute sequenceAttribute;
				// A modality item is generated only when the state has none and the image's SOP
				// class is not one of those excluded by validModality.
				if (dataSet == null && 
					SoftcopyPresentation.Provider.validModality(image))
				{
					dataSet = infospace.createDataSet(Dicom.ModalityGLTrafo);
					// The image's own modality LUT is used only when no referenced state was
					// applied; its descriptors are rewritten as shorts and the sequence is set
					// into the new item.
					if (!hasPresentationState && image.contains(Dicom.modalityLutSequence))
					{
						sequenceAttribute = (SequenceAttribute)image.get(Dicom.modalityLutSequence);
						SoftcopyPresentation.Provider.updateLutDescriptor(
							sequenceAttribute);
						dataSet.set(sequenceAttribute);
					}
					else
					{
						// Otherwise the item holds a linear rescale; with a referenced state it
						// gets the identity values rather than the image's own.
						dataSet.setAt(Dicom.glTrafoType, 0, "LINEARMODALITY");
						if (!hasPresentationState)
						{
							rescaleIntercept = image.getDoubleAt(Dicom.rescaleIntercept, 0, 0.0);
							rescaleSlope = image.getDoubleAt(Dicom.rescaleSlope, 0, 1.0);
							// A slope too close to zero would make the window collapse, so it is
							// replaced with 1.
							if (Math.Abs(rescaleSlope) < SLOPEPS)
							{
								rescaleSlope = 1.0;
							}
							
							// A missing rescale type defaults to US.
							rescaleType = (string)image.getAt(Dicom.rescaleType, 0, "US");
						}

						dataSet.setAt(Dicom.rescaleIntercept, 0, rescaleIntercept);
						dataSet.setAt(Dicom.rescaleSlope, 0, rescaleSlope);
						dataSet.setAt(Dicom.rescaleType, 0, rescaleType);
					}

					// The generated item becomes the first item of the state's modality sequence.
					state.setAt(Dicom.modalityGlTrafoSequence, 0, dataSet);
					if (notice != null)
					{
						notice.modalityGL = true;
					}
				}

				// Whether generated here or copied, the item's rescale values feed the default
				// window below; a near-zero slope in a copied item is also replaced with 1 and
				// written back.
				if (dataSet != null)
				{
					rescaleIntercept = dataSet.getDoubleAt(Dicom.rescaleIntercept, 0, 0.0);
					rescaleSlope = dataSet.getDoubleAt(Dicom.rescaleSlope, 0, 1.0);
					if (Math.Abs(rescaleSlope) < SLOPEPS)
					{
						rescaleSlope = 1.0;
						dataSet.setAt(Dicom.rescaleSlope, 0, rescaleSlope);
					}
				}

				dataSet = (DataSet)state.getAt(Dicom.softcopyVoiLutSequence, 0,
                    null);

				// A VOI item is generated only when the state has no VOI item yet.
				if (dataSet == null)
				{
					dataSet = infospace.createDataSet(Dicom.VOIGLTrafo);
					// The image's own VOI LUT is used only without a referenced state and only
					// when every item has a three-value descriptor and data.
					if (!hasPresentationState && 
						SoftcopyPresentation.Provider.isValidLUTSequence(
						image, Dicom.voiLutSequence))
					{
						sequenceAttribute = (SequenceAttribute)
							image.get(Dicom.voiLutSequence);
						
						bool rescale = false;
						if (SoftcopyPresentation.voiLutSequenceCorrect)
						{
							int bitsAllocated = image.getIntAt(Dicom.bitsAllocated, 0, -1);
							int bitsStoredValue = image.getIntAt(Dicom.bitsStored, 0, 8);
							// With 16 bits allocated and 12 bits stored, rescale is true and the
							// LUT's bit depth is re-estimated from its data.
							rescale = bitsAllocated == 16 && 
								bitsStoredValue < bitsAllocated;
						}

						SoftcopyPresentation.Provider.updateLutDescriptor(
							sequenceAttribute, rescale);
						dataSet.set(sequenceAttribute);
					}
					else
					{
						// A missing bits stored defaults to 8, which gives the range 0 to 255.
						int bitsStored = image.getIntAt(Dicom.bitsStored, 0, 8);
						int minValue = 0;
						// Unsigned range: 12 bits stored give 0 to 4095.
						int maxValue = (1 << bitsStored) - 1;
						if (image.getIntAt(Dicom.pixelRepresentation, 0, 0) != 0)
						{
							// Signed 16-bit images of this SOP class are clamped to the range
							// -1024 to 3071 instead of the full signed 16-bit range.
							if (bitsStored == 16 && 
								StringImpl.equals(image.getStringAt(
								Dicom.sopClassUid, 0, ""), 
								"1.2.840.10008.5.1.4.1.1.2"))
							{
								// The lower bound is HU_MINIMUM, -1024, and the upper bound is
								// written as 3071.
								minValue = HU_MINIMUM;
								maxValue = 3071;
							}
							else
							{
								// Signed pixels use a two's complement range, so 12 bits stored
								// give -2048 to 2047.
								maxValue = (1 << bitsStored - 1) - 1;
								minValue = -maxValue - 1;
							}
						}

						// A missing photometric interpretation defaults to a monochrome one, so
						// the bits stored range is kept.
						string photometric = 
							image.getStringAt(Dicom.photometricInterpretation, 0, 
							"MONOCHROME");
						
						// Colour images are always windowed over 0 to 255, whatever bits stored
						// says.
						if (!StringImpl.startsWith(photometric, "MONOCHROME"))
						{
							maxValue = 255;
							minValue = 0;
						}

						// Both values must be present with at least one value each before they are
						// read.
						if (image.contains(Dicom.smallestImagePixelValue) && 
							image.get(Dicom.smallestImagePixelValue).size() > 0 && 
							image.contains(Dicom.largestImagePixelValue) && 
							image.get(Dicom.largestImagePixelValue).size() > 0)
						{
							int smallest = image.getIntAt(Dicom.smallestImagePixelValue, 0);
							int largest = image.getIntAt(Dicom.largestImagePixelValue, 0);
							// Smallest and largest pixel values override the computed range only
							// when they form a non-empty interval.
							if (smallest < largest)
							{
								minValue = smallest;
								maxValue = largest;
							}
						}

						DataSet modalityLut;
						// With a referenced state, the modality LUT is looked up in the state's
						// own modality item, since the image's LUT was not applied.
						if (hasPresentationState)
						{
							modalityLut = (DataSet)state.getAt(
								Dicom.modalityGlTrafoSequence, 0, null);
						
							if (modalityLut != null)
							{
								modalityLut = (DataSet)modalityLut.getAt(
									Dicom.modalityLutSequence, 0, null);
							}
						}
						else
						{
							modalityLut = (DataSet)image.getAt(
								Dicom.modalityLutSequence, 0, null);
						}

						// A modality LUT changes the output range to the LUT's third descriptor
						// entry, so the window is built over 0 to 2^n - 1 of the LUT output.
						if (modalityLut != null && 
							modalityLut.contains(Dicom.lutDescriptor))
						{
							// The third descriptor value replaces bits stored: 10 gives a window
							// range of 0 to 1023.
							bitsStored = ((java.lang.Number)modalityLut.getAt(
								Dicom.lutDescriptor, 2, 
								new java.lang.Integer(bitsStored))).intValue();
							
							maxValue = (1 << bitsStored) - 1;
							minValue = 0;
						}

						// Default window spans the full stored range mapped through the rescale:
						// with min 0, max 4095, slope 1 and intercept 0 this gives center 2048 and
						// width 4096.
						double windowCenter = 0.5 * (minValue + maxValue) * 
							rescaleSlope + 0.5 + rescaleIntercept;
						
						// For a range of -1024 to 3071 with slope 1 and intercept -1024, the
						// center is 0.5 × 2047 + 0.5 − 1024 = 0 and the width is 4095 + 1 = 4096.
						double windowWidth = Math.Abs(
                            (maxValue - minValue) * rescaleSlope) + 1.0;
						
						// An explicit window width from the image replaces the computed default
						// only when no referenced state was applied and the width is at least 1.
						if (!hasPresentationState && 
							image.contains(Dicom.windowWidth) && 
							!image.isDBNull(Dicom.windowWidth))
						{
							// The window width is read as a double array; only its first value is
							// used.
							double[] array = 
								(double[])image.get(Dicom.windowWidth).toArray();
							
							if (array.Length > 0 && array[0] >= 1.0)
							{
								windowWidth = array[0];
								// The center is taken from the image together with the width; a
								// missing center keeps the computed one. A width of 400 is used,
								// while 0.5 is ignored.
								windowCenter = image.getDoubleAt(
									Dicom.windowCenter, 0, windowCenter);
							}
						}

						dataSet.setAt(Dicom.windowCenter, 0, windowCenter);
						dataSet.setAt(Dicom.windowWidth, 0, windowWidth);
						dataSet.setAt(Dicom.glTrafoType, 0, "LINEARVOI");
					}

					// The generated VOI item becomes the first item of the state's VOI sequence.
					state.setAt(Dicom.softcopyVoiLutSequence, 0, dataSet);
					// This flag records whether the VOI transform was generated here (1) or came
					// from a referenced state (0).
					state.setAt(Dicom.generatedVOIGlTrafo, 0, 1);
					if (notice != null)
					{
						notice.softcopyVOIGL = true;
					}
				}
				else
				{
					// A VOI item already in the state marks the transform as not generated.
					state.setAt(Dicom.generatedVOIGlTrafo, 0, 0);
				}

				dataSet = (DataSet)state.getAt(Dicom.displayedAreaSelectionSequence, 0,
                    null);
				
				if (dataSet == null)
				{
					dataSet = infospace.createDataSet(Dicom.
						DisplayedAreaSelection);
					
					// The area is scaled to fit the display, starting at the 1-based top-left
					// pixel.
					dataSet.setAt(Dicom.presentationSizeMode, 0, "SCALE TO FIT");
					
					dataSet.set(Dicom.displayedAreaTopLeftHandCorner, new int[] { 1, 1 });
					
					// Without rows and columns the 256 by 256 default is used, and the flag lets a
					// later call correct the bottom-right corner once the real size is known.
					if (!image.contains(Dicom.rows) || !image.contains(Dicom.columns))
					{
						state.setAt(Dicom.generatedDA, 0, 1);
					}

					// Missing columns and rows default to 256, which the flag set above lets a
					// later call correct.
					int columns = image.getIntAt(Dicom.columns, 0, 256);
					int rows = image.getIntAt(Dicom.rows, 0, 256);
					
					// The bottom-right corner is written as columns then rows, that is x then y.
					dataSet.set(Dicom.displayedAreaBottomRightHandCorner, new int[] { columns, rows });
					
					dataSet.setAt(Dicom.presentationPixelMagnificationRatio, 0, 1.0);
					dataSet.setAt(Dicom.displayedAreaZoomInterpolationMeth, 0, "BI_CUBIC");
					
					// The image was resolved from a frame above, so pixel spacing is read from the
					// image itself.
					DataAttribute dataAttribute = SoftcopyPresentation.
						getActingPixelSpacingAttribute(image);
					
					if (dataAttribute != null)
					{
						double[] pixelSpacing = (double[])dataAttribute.toArray();
						// The chosen spacing, calibrated or corrected by magnification, becomes
						// the presentation pixel spacing.
						dataSet.set(Dicom.presentationPixelSpacing, pixelSpacing);
					}

					// Pixel aspect ratio is written only when no usable pixel spacing exists; an
					// all-zero spacing counts as empty.
					if (SoftcopyPresentation.Provider.isEmptyValue(
						dataSet, Dicom.presentationPixelSpacing, 2))
					{
						// Without pixel spacing, the aspect ratio defaults to 1:1 unless the image
						// has a non-empty pixel aspect ratio.
						int[] aspectRatio = new int[] { 1, 1 };
						if (!SoftcopyPresentation.Provider.isEmptyValue(
							image, Dicom.pixelAspectRatio, 2))
						{
							// The image's ratio is read as an int array, such as 1:2 for pixels
							// twice as tall as wide.
							aspectRatio = (int[])image.get(Dicom.pixelAspectRatio).toArray();
						}
						dataSet.set(Dicom.presentationPixelAspectRatio, aspectRatio);
					}

					// The generated area item becomes the first item of the displayed area
					// sequence.
					state.setAt(Dicom.displayedAreaSelectionSequence, 0, dataSet);
					if (notice != null)
					{
						notice.displayedArea = true;
					}
				}
				else if (state.getIntAt(Dicom.generatedDA, 0, 0) == 1 && 
					image.contains(Dicom.rows) && image.contains(Dicom.columns))
				{
					int columns = image.getIntAt(Dicom.columns, 0);
					int rows = image.getIntAt(Dicom.rows, 0);
					// The bottom-right corner is compared with the image's real size and rewritten
					// only when it differs.
					int[] bottomRight = (int[])dataSet.get(Dicom.displayedAreaBottomRightHandCorner).toArray();
					if (columns != bottomRight[0] || rows != bottomRight[1])
					{
						dataSet.set(Dicom.displayedAreaBottomRightHandCorner, new int[] { columns, rows });
					}

					// The flag is cleared even when the corner already matched, so this correction
					// runs at most once per state.
					state.setAt(Dicom.generatedDA, 0, 0);
				}

				dataSet = (DataSet)state.getAt(Dicom.spatialTransformationSequence, 0,
                    null);
				if (dataSet == null)
				{
					dataSet = infospace.createDataSet(Dicom.
						SpatialTransformation);
					// The default spatial transform is no flip and no rotation.
					dataSet.setAt(Dicom.imageHorizontalFlip, 0, "N");
					dataSet.setAt(Dicom.imageRotation, 0, 0);
					state.setAt(Dicom.spatialTransformationSequence, 0, dataSet);
					if (notice != null)
					{
						notice.spatialTrafo = true;
					}
				}

				// A MONOCHROME1 image is inverted only when no referenced state supplied the
				// presentation LUT.
				if (image.contains(Dicom.photometricInterpretation) && 
					StringImpl.equals(
					image.getStringAt(Dicom.photometricInterpretation, 0, ""), MONOCHROME1) && 
					!hasPresentationState)
				{
					// set replaces any shape already present; here no referenced state was
					// applied, so only a generated shape could exist.
					state.set(Dicom.presentationLutShape, INVERSE);
				}

				// The identity shape is added only when neither a presentation LUT sequence nor a
				// shape is present, so exactly one of them is always set.
				if (!state.contains(Dicom.presentationLutSequence) && 
					!state.contains(Dicom.presentationLutShape))
				{
					state.add(Dicom.presentationLutShape, IDENTITY);
				}

				// Overlay planes must be appended before visibility and layer checks, because both
				// read the overlay sequence this step creates.
				this.appendOverlayPlanes(image, state);
				
				// Visibility is set after all overlays are appended, so a bitmap shutter can hide
				// a plane that came from the image.
				SoftcopyPresentation.Provider.setOverlayVisibility(state);
				
				// Layers are checked last, once the overlay planes and their layers are in the
				// state.
				SoftcopyPresentation.Provider.validateGraphicLayers(state);
			}

			/// <summary>
			/// Moves every annotation whose parent id matches this one under the parent,
			/// recursively, and nulls its old slot for later removal.
			/// </summary>
			private static void collectGAChildren(SequenceAttribute seq, 
				DataSet parent)
			{
				if (parent == null || !parent.contains(Dicom.graphicAnnotationId))
				{
				}
				else
				{
					// The parent's id is compared with each child's parent id as text.
					string str = parent.getAt(Dicom.graphicAnnotationId, 0) + "";
					for (int i = 0; i < seq.size(); i++)
					{
						DataSet dataSet = seq.get(i);
						// Null slots and the parent itself are skipped, so an item never becomes
						// its own child.
						if (dataSet == null || (object)dataSet == (object)parent || 
							!dataSet.contains(Dicom.graphicAnnotationParentId))
						{
							continue;
						}

						string text = dataSet.getAt(Dicom.graphicAnnotationParentId, 0) + "";
						if (StringImpl.compareTo(text, str) == 0)
						{
							// The slot is set to null rather than removed, so the indices of this
							// loop and of the caller's loop stay valid.
							seq.set(i, null);
							if (!parent.contains(Dicom.graphicAnnotationSequence))
							{
								parent.set(parent.infospace().
									createDataAttribute(Dicom.graphicAnnotationSequence));
							}

							parent.get(Dicom.graphicAnnotationSequence).add(dataSet);
							// Recursion collects grandchildren under this child before the scan
							// for the parent continues.
							SoftcopyPresentation.Provider.collectGAChildren(
								seq, dataSet);
						}
					}
				}
			}

			/// <summary>
			/// Equal when both have matching LUT sequences, or matching slope, intercept and type;
			/// a value missing from either side is not compared.
			/// </summary>
			private bool hasEqualModalityLuts(DataNode state1, DataNode state2)
			{
				// Reads the modality attributes as flat attributes of the state, which is the form
				// the merge paths produce.
				SequenceAttribute lut1 = 
					(SequenceAttribute)state1.get(Dicom.modalityLutSequence);
				
				SequenceAttribute lut2 = 
					(SequenceAttribute)state2.get(Dicom.modalityLutSequence);
				
				// A LUT sequence on one side only makes the states unequal.
				if ((lut1 == null && lut2 != null) || 
					(lut1 != null && lut2 == null))
				{
					return false;
				}

				if (lut1 != null)
				{
					return this.isEqual(lut1, lut2);
				}

				// Intercept and type are compared only when both slopes and both intercepts are
				// present.
				if (state1.contains(Dicom.rescaleSlope) && state2.contains(Dicom.rescaleSlope))
				{
					double slope1 = state1.getDoubleAt(Dicom.rescaleSlope, 0);
					double slope2 = state2.getDoubleAt(Dicom.rescaleSlope, 0);
					if (slope1 != slope2)
					{
						return false;
					}

					if (state1.contains(Dicom.rescaleIntercept) && 
						state2.contains(Dicom.rescaleIntercept))
					{
						double intercept1 = state1.getDoubleAt(Dicom.rescaleIntercept, 0);
						double intercept2 = state2.getDoubleAt(Dicom.rescaleIntercept, 0);
						if (intercept1 != intercept2)
						{
							return false;
						}

						string type1 = state1.getStringAt(Dicom.rescaleType, 0, "");
						string type2 = state2.getStringAt(Dicom.rescaleType, 0, "");
						if (!StringImpl.equals(type1, type2))
						{
							return false;
						}
					}
				}

				return true;
			}

			private bool hasEqualPresentationLuts(DataNode state1, 
				DataNode state2)
			{
				SequenceAttribute sequenceAttribute = 
					(SequenceAttribute)state1.get(Dicom.presentationLutSequence);
				
				SequenceAttribute sequenceAttribute2 = 
					(SequenceAttribute)state2.get(Dicom.presentationLutSequence);
				
				string a;
				string b;
				bool result;
				if ((sequenceAttribute == null && sequenceAttribute2 != null) || 
					(sequenceAttribute != null && sequenceAttribute2 == null))
				{
					result = false;
				}
				else if (sequenceAttribute != null)
				{
					result = this.isEqual(sequenceAttribute, sequenceAttribute2);
				}
				else
				{
					// A missing shape reads as "", so two states without a shape are equal, while
					// IDENTITY against no shape is not.
					a = state1.getStringAt(Dicom.presentationLutShape, 0, "");
					b = state2.getStringAt(Dicom.presentationLutShape, 0, "");
					
					result = StringImpl.equals(a, b);
				}

				return result;
			}

			/// <summary>
			/// Shutters compare by shape and only the values that shape uses, with absent values
			/// treated as equal to each other.
			/// </summary>
			private static bool hasEqualShutters(DataNode state1, 
				DataNode state2)
			{
				// When neither state has a shutter shape, the states count as equal whatever their
				// other shutter values.
				if (!state1.contains(Dicom.shutterShape) && !state2.contains(Dicom.shutterShape))
				{
					return true;
				}

				string shape1 = state1.getStringAt(Dicom.shutterShape, 0, "");
				string shape2 = state2.getStringAt(Dicom.shutterShape, 0, "");
				if (!StringImpl.equals(shape1, shape2))
				{
					return false;
				}

				int value1;
				int value2;
				// The MinValue default makes a value missing on both sides equal, while a value
				// missing on one side differs from any real value.
				if (StringImpl.equals(shape1, "RECTANGULAR"))
				{
					value1 = 
						state1.getIntAt(Dicom.shutterLeftVerticalEdge, 0, int.MinValue);
					
					value2 = 
						state2.getIntAt(Dicom.shutterLeftVerticalEdge, 0, int.MinValue);
					
					if (value1 != value2)
					{
						return false;
					}

					value1 = 
						state1.getIntAt(Dicom.shutterRightVerticalEdge, 0, int.MinValue);
					
					value2 = 
						state2.getIntAt(Dicom.shutterRightVerticalEdge, 0, int.MinValue);
					
					if (value1 != value2)
					{
						return false;
					}

					value1 = 
						state1.getIntAt(Dicom.shutterUpperHorizontalEdge, 0, int.MinValue);
					
					value2 = 
						state2.getIntAt(Dicom.shutterUpperHorizontalEdge, 0, int.MinValue);
					
					if (value1 != value2)
					{
						return false;
					}

					value1 = 
						state1.getIntAt(Dicom.shutterLowerHorizontalEdge, 0, int.MinValue);
					
					value2 = 
						state2.getIntAt(Dicom.shutterLowerHorizontalEdge, 0, int.MinValue);
					
					if (value1 != value2)
					{
						return false;
					}
				}
				else if (StringImpl.equals(shape1, "CIRCULAR"))
				{
					// Only the first value of the collimator center and of the radius is compared.
					value1 = 
						state1.getIntAt(Dicom.centerOfCircularCollimator, 0, int.MinValue);
					
					value2 = 
						state2.getIntAt(Dicom.centerOfCircularCollimator, 0, int.MinValue);
					
					if (value1 != value2)
					{
						return false;
					}

					value1 = 
						state1.getIntAt(Dicom.radiusOfCircularShutter, 0, int.MinValue);
					
					value2 = 
						state2.getIntAt(Dicom.radiusOfCircularShutter, 0, int.MinValue);
					
					if (value1 != value2)
					{
						return false;
					}
				}
				else if (StringImpl.equals(shape1, "POLYGONAL"))
				{
					// Only the first two values of the vertex list are compared.
					value1 = 
						state1.getIntAt(Dicom.verticesOfThePolygonalShutter, 0, int.MinValue);
					
					value2 = 
						state2.getIntAt(Dicom.verticesOfThePolygonalShutter, 0, int.MinValue);
					
					if (value1 != value2)
					{
						return false;
					}

					value1 = 
						state1.getIntAt(Dicom.verticesOfThePolygonalShutter, 1, int.MinValue);
					
					value2 = 
						state2.getIntAt(Dicom.verticesOfThePolygonalShutter, 1, int.MinValue);
					
					if (value1 != value2)
					{
						return false;
					}
				}
				else if (StringImpl.equals(shape1, "BITMAP"))
				{
					value1 = state1.getIntAt(
						Dicom.shutterOverlayGroup, 0, int.MinValue);
					
					value2 = state2.getIntAt(
						Dicom.shutterOverlayGroup, 0, int.MinValue);
					
					if (value1 != value2)
					{
						return false;
					}
				}

				// The presentation value is compared for every shape, including shapes not listed
				// above.
				int presentationValue1 = state1.getIntAt(
					Dicom.shutterPresentationValue, 0, int.MinValue);
				
				int presentationValue2 = state2.getIntAt(
					Dicom.shutterPresentationValue, 0, int.MinValue);
				
				return presentationValue1 == presentationValue2;
			}

			private static bool hasEqualSpatialTrafos(DataNode state1, 
				DataNode state2)
			{
				bool result;
				// With no flip on either side the transforms count as equal, without comparing
				// rotation.
				if (!state1.contains(Dicom.imageHorizontalFlip) && !state2.contains(Dicom.imageHorizontalFlip))
				{
					result = true;
				}
				else
				{
					string stringAt = 
						state1.getStringAt(Dicom.imageHorizontalFlip, 0, "");
					
					string stringAt2 = state2.getStringAt(Dicom.imageHorizontalFlip, 0, "");
					if (!StringImpl.equals(stringAt, stringAt2))
					{
						result = false;
					}
					else
					{
						int intAt = state1.getIntAt(
							Dicom.imageRotation, 0, int.MinValue);
						
						int intAt2 = state2.getIntAt(
							Dicom.imageRotation, 0, int.MinValue);
						
						// A rotation missing on both sides counts as equal through the MinValue
						// default.
						result = (intAt == intAt2);
					}
				}

				return result;
			}

			/// <summary>
			/// Merging into the study state requires equal LUTs, shutters, transforms and the
			/// compared string attribute, and no overlay planes in the source.
			/// </summary>
			private bool mergeAllowed(DataNode dest, DataNode source)
			{
				// The checks run in order and stop at the first failure; dest must not be null. A
				// missing invert value reads as "", so two states without it agree.
				bool result = source != null && 
					this.hasEqualModalityLuts(dest, source) && 
					this.hasEqualPresentationLuts(dest, source) && 
					SoftcopyPresentation.Provider.hasEqualShutters(dest, source) && 
					SoftcopyPresentation.Provider.hasEqualSpatialTrafos(dest, source) && 
					!this.hasOverlayPlanes(source) && 
					StringImpl.equals(source.getStringAt(
					Dicom.presentationGlTrafoInvert, 0, ""), dest.getStringAt(Dicom.presentationGlTrafoInvert, 0, ""));

				return result;
			}

			/// <summary>
			/// Adds source items to the destination sequence; an item with equal content only
			/// widens the existing item's references.
			/// </summary>
			private void merge(DataNode destState, SequenceAttribute sourceSeq)
			{
				if (destState == null || sourceSeq == null || 
					sourceSeq.size() == 0)
				{
				}
				else
				{
					// The source sequence's own tag decides which destination sequence it merges
					// into.
					int seqTag = sourceSeq.tag();
					
					SequenceAttribute destSeq = 
						(SequenceAttribute)destState.get(seqTag);
					
					if (destSeq == null)
					{
						// Without a destination sequence, the source sequence object itself is set
						// into the destination.
						destState.set(sourceSeq);
					}
					else
					{
						for (int i = 0; i < sourceSeq.size(); i++)
						{
							DataSet sourceItem = sourceSeq.get(i);
							
							// Items are compared on a copy without their references, so only their
							// content decides equality.
							DataSet sourceContent = 
								(DataSet)sourceItem.copy();
							
							SequenceAttribute sourceRef = 
								(SequenceAttribute)sourceItem.get(Dicom.referencedImageSequence);
							
							SequenceAttribute sourcePseudoRef = 
								(SequenceAttribute)sourceItem.get(Dicom.referencedPseudoImageSequence);
							
							sourceContent.remove(Dicom.referencedImageSequence);
							sourceContent.remove(Dicom.referencedPseudoImageSequence);
							
							int j;
							for (j = 0; j < destSeq.size(); j++)
							{
								// Each destination item is copied and stripped the same way for
								// each comparison, leaving the stored item unchanged.
								DataSet destContent = (DataSet)
									destSeq.get(j).copy();
								
								SequenceAttribute destRef = (SequenceAttribute)
									destSeq.get(j).get(Dicom.referencedImageSequence);
								
								SequenceAttribute destPseudoRef = (SequenceAttribute)
									destSeq.get(j).get(Dicom.referencedPseudoImageSequence);
								
								destContent.remove(Dicom.referencedImageSequence);
								destContent.remove(Dicom.referencedPseudoImageSequence);
								
								if (this.isEqual(destContent, sourceContent))
								{
									// Graphic layer items carry no references, so equal content is
									// simply a duplicate.
									if (seqTag == Dicom.graphicLayerSequence)
									{
										break;
									}
									
									// isEqual for sequences treats two null reference sequences as
									// equal and ignores item order.
									bool sameRefs = 
										this.isEqual(sourceRef, destRef);

									bool samePseudoRefs = 
										this.isEqual(sourcePseudoRef, 
										destPseudoRef);
									
									if (sameRefs && samePseudoRefs)
									{
										break;
									}

									if (!sameRefs)
									{
										// An empty reference sequence is created so the
										// destination item has a target for the source's
										// references.
										if (destRef == null)
										{
											destSeq.get(j).set(
												Dicom.referencedImageSequence, new DataSet[0]);

											destRef = 
												(SequenceAttribute)
												destSeq.get(j).
												get(Dicom.referencedImageSequence);
										}

										this.updateReferencedImageSequence(
											sourceRef, destRef);
									}
									if (!samePseudoRefs)
									{
										
										if (destPseudoRef == null)
										{
											destSeq.get(j).set(
												Dicom.referencedPseudoImageSequence, new DataSet[0]);

											destPseudoRef = 
												(SequenceAttribute)destSeq.get(
												j).get(Dicom.referencedPseudoImageSequence);
										}
										
										this.updateReferencedPseudoImageSequence(
											sourcePseudoRef, destPseudoRef);
									}

									// Only the first equal destination item is widened; later
									// equal items are left alone.
									break;
								}
							}

							// When no destination item has equal content, the source item itself,
							// with its references, is appended.
							if (j == destSeq.size())
							{
								destSeq.add(sourceItem);
							}
						}
					}
				}
			}

			/// <summary>
			/// Adds missing image references; for a matching image, missing frame numbers are
			/// appended. If either side lacks a frame list the match is left unchanged.
			/// </summary>
			private void updateReferencedImageSequence(
				SequenceAttribute sourceRef, SequenceAttribute destRef)
			{
				if (sourceRef == null || destRef == null)
				{
				}
				else
				{
					for (int i = 0; i < sourceRef.size(); i++)
					{
						DataSet dataSet = sourceRef.get(i);
						int j;
						for (j = 0; j < destRef.size(); j++)
						{
							DataSet destItem = destRef.get(j);
							string sourceClassUid = 
								dataSet.getStringAt(Dicom.referencedSopClassUid, 0, "");
							
							string destClassUid = 
								destItem.getStringAt(Dicom.referencedSopClassUid, 0, "");
							
							// A reference matches only on equal SOP class and instance UIDs; a
							// missing UID reads as "".
							if (!StringImpl.equals(sourceClassUid, destClassUid))
							{
								continue;
							}

							string sourceInstanceUid = 
								dataSet.getStringAt(Dicom.referencedSopInstanceUid, 0, "");
							
							string destInstanceUid = 
								destItem.getStringAt(Dicom.referencedSopInstanceUid, 0, "");
							
							if (!StringImpl.equals(sourceInstanceUid, destInstanceUid))
							{
								continue;
							}

							if (!dataSet.contains(Dicom.referencedFrameNumber) || 
								!destItem.contains(Dicom.referencedFrameNumber))
							{
								break;
							}

							int[] sourceFrames = 
								(int[])dataSet.get(Dicom.referencedFrameNumber).toArray();
							
							int[] destFrames = 
								(int[])destItem.get(Dicom.referencedFrameNumber).toArray();
							
							// Source frames 1 and 3 against destination frames 1 and 2 append 3,
							// giving 1, 2 and 3.
							for (int k = 0; k < sourceFrames.Length; k++)
							{
								int frame = sourceFrames[k];
								int l = 0;
								while (l < destFrames.Length)
								{
									if (destFrames[l] == frame)
									{
										break;
									}

									l++;
								}

								if (l == destFrames.Length)
								{
									// Setting at index size appends the frame after the existing
									// values.
									destItem.setAt(Dicom.referencedFrameNumber, destItem.get(Dicom.referencedFrameNumber).size(), frame);
								}
							}

							break;
						}

						// An image the destination does not reference yet is added with the
						// source's reference item.
						if (j == destRef.size())
						{
							destRef.add(dataSet);
						}
					}
				}
			}

			private void updateReferencedPseudoImageSequence(
				SequenceAttribute sourceRef, SequenceAttribute destRef)
			{
				if (sourceRef == null || destRef == null)
				{
				}
				else
				{
					for (int i = 0; i < sourceRef.size(); i++)
					{
						DataSet dataSet = sourceRef.get(i);

						int j;
						for (j = 0; j < destRef.size(); j++)
						{
							DataSet destItem = destRef.get(j);
							
							// Pseudo references match on instance number alone; a missing number
							// reads as -1, so two references without numbers match.
							int sourceNumber = dataSet.getIntAt(
								Dicom.instanceNumber, 0, -1);
							
							int destNumber = destItem.getIntAt(
								Dicom.instanceNumber, 0, -1);
							
							if (sourceNumber == destNumber)
							{
								break;
							}
						}

						if (j == destRef.size())
						{
							destRef.add(dataSet);
						}
					}
				}
			}

			/// <summary>
			/// Only the listed sequences are merged; other modules were already checked equal by
			/// mergeAllowed.
			/// </summary>
			private void merge(DataNode dest, DataNode source)
			{
				for (int i = 0; i < this.getStateSequences().Length; i++)
				{
					int seqTag = this.getStateSequences()[i];
					if (!source.contains(seqTag))
					{
					}
					else
					{
						// Only these five sequences are merged item by item; the other state
						// sequences were checked equal by mergeAllowed.
						if (seqTag != Dicom.displayedAreaSelectionSequence && seqTag != Dicom.graphicAnnotationSequence && 
							seqTag != Dicom.softcopyVoiLutSequence && seqTag != Dicom.graphicLayerSequence && 
							seqTag != Dicom.preprocessingSequence)
						{
						}
						else
						{
							SequenceAttribute sourceSeq = 
								(SequenceAttribute)source.get(seqTag);
							
							this.merge(dest, sourceSeq);
						}
					}
				}

				// Private attributes of the source are added to the study state with share true,
				// replacing ones with the same tag.
				this.copyPrivateAttributes(source, dest);
			}

			public DataSet[] referencedImages(DataNode state)
			{
				DataSet[] result;
				if (state == null)
				{
					result = null;
				}
				else
				{
					SequenceAttribute sequenceAttribute = 
						(SequenceAttribute)state.get(Dicom.referencedSeriesSequence);
					
					if (sequenceAttribute == null || 
						sequenceAttribute.size() == 0)
					{
						result = null;
					}
					else
					{
						java.util.ArrayList arrayList = new java.util.ArrayList();
						for (int i = 0; i < sequenceAttribute.size(); i++)
						{
							// Every series item's image list is flattened into one array, in
							// series order.
							DataSet dataSet = sequenceAttribute.get(i);
							
							SequenceAttribute imageRefs = (SequenceAttribute)
								dataSet.get(Dicom.referencedImageSequence);
							
							if (imageRefs == null || 
								imageRefs.size() == 0)
							{
								continue;
							}

							for (int j = 0; j < imageRefs.size(); j++)
							{
								arrayList.add(imageRefs.get(j));
							}
						}

						DataSet[] array = new DataSet[arrayList.size()];

						// The array holds the reference items themselves, not copies.
						result = (DataSet[])arrayList.toArray(array);
					}
				}

				return result;
			}

			/// <summary>
			/// Equal when the item references exactly the state's images, ignoring order; each one
			/// is matched at most once.
			/// </summary>
			private bool equalReferences(DataSet[] psRefImages, DataSet item)
			{
				if (item == null)
				{
					return false;
				}

				SequenceAttribute sequenceAttribute = 
					(SequenceAttribute)
					item.get(Dicom.referencedImageSequence);
				
				// No state references and no item references count as equal.
				if (psRefImages == null && sequenceAttribute == null)
				{
					return true;
				}

				if (psRefImages == null || sequenceAttribute == null || 
					psRefImages.Length != sequenceAttribute.size())
				{
					return false;
				}

				// The copy is consumed as matches are found, so one reference cannot match two of
				// the state's images.
				SequenceAttribute remaining = 
					(SequenceAttribute)sequenceAttribute.copy();

				for (int i = 0; i < psRefImages.Length; i++)
				{
					// With state images A and B, an item referencing B and A is equal, while one
					// referencing A and A is not.
					int index = 
						this.indexOf(remaining, psRefImages[i]);

					if (index < 0)
					{
						return false;
					}

                    remaining.
						remove(index);
				}

				return true;
			}

			/// <summary>
			/// Drops item references that repeat the whole-state references and removes items and
			/// sequences left empty.
			/// </summary>
			private void verifyReferencedSequences(DataNode state)
			{
				// The whole-state references are read once and compared against every item.
				DataSet[] refsFromState = this.referencedImages(state);
				
				for (int i = 0; i < this.getStateSequences().Length; i++)
				{
					int seqTag = this.getStateSequences()[i];
					if (!state.contains(seqTag))
					{
					}
					else
					{
						// Graphic layers are not checked here; they carry no references.
						if (seqTag != Dicom.displayedAreaSelectionSequence && seqTag != Dicom.graphicAnnotationSequence && 
							seqTag != Dicom.softcopyVoiLutSequence && seqTag != Dicom.preprocessingSequence)
						{
						}
						else
						{
							SequenceAttribute sequenceAttribute = 
								(SequenceAttribute)state.
								get(seqTag);
							
							// Walking backwards lets removals happen without skipping items.
							for (int j = sequenceAttribute.size() - 1; 
								j >= 0; j--)
							{
								DataSet item = sequenceAttribute.get(j);
								// An item referencing exactly the state's images applies to the
								// whole state, so its references are redundant and removed.
								if (this.equalReferences(refsFromState, item))
								{
									item.remove(Dicom.referencedImageSequence);
								}
								
								// An item left with no attributes after losing its references is
								// removed.
								if (item == null || item.size() == 0)
								{
									sequenceAttribute.remove(j);
								}
							}

							if (sequenceAttribute.size() == 0)
							{
								// A sequence left with no items is removed from the state.
								state.remove(seqTag);
							}
						}
					}
				}
			}

			/// <summary>
			/// Builds one state per study from the presentations shown at the given points; states
			/// that cannot be merged are added separately, and the study states are added after
			/// those.
			/// </summary>
			public virtual void merge(DataView view, DataPoint[] points, 
				java.util.List states)
			{
				if (view == null || points == null || states == null)
				{
					throw new java.lang.IllegalArgumentException();
				}

				// An empty point array adds nothing to the list.
				if (points.Length == 0)
				{
				}
				else
				{
					// The infoset is taken from the first point's image when not yet cached.
					if (SoftcopyPresentation.Provider.infoset == null)
					{
						SoftcopyPresentation.Provider.infoset = view.
                            image(points[0]).infospace().getInfosetByPrefix(
							"dicom");
					}
					
					// Maps each study UID to the state that collects the mergeable states of that
					// study.
					java.util.Hashtable hashtable = new java.util.Hashtable();
					
					for (int i = 0; i < points.Length; i++)
					{
						DataPoint dataPoint = points[i];
						// Points without a presentation or an image are skipped silently, while
						// the checks below throw for images missing their hierarchy or UIDs.
						if (dataPoint == null)
						{
							continue;
						}

						DataNode presentation = view.presentation(dataPoint);
						if (presentation == null)
						{
							continue;
						}

						DataNode image = view.image(dataPoint);
						if (image == null)
						{
							continue;
						}
						
						// For a frame, the frame number is kept and the parent image supplies the
						// UIDs.
						int frameNumber = -1;
						if (SoftcopyPresentation.Provider.isDerivedFrom(
							image, Dicom.Frame))
						{
							frameNumber = image.getIntAt(Dicom.frameNumber, 0);
							image = image.getParent();
						}

						DataNode series = image.getParent();
						if (series == null)
						{
							throw new java.lang.IllegalArgumentException(
								"Image at " +
                                dataPoint.ToString() + 
								" has no parent Series.");
						}
						
						string seriesUid = 
							series.getStringAt(Dicom.seriesInstanceUid, 0, null);

						if (seriesUid == null || StringImpl.equals(seriesUid, ""))
						{
							throw new java.lang.IllegalArgumentException(
								"Image 'SeriesInstanceUid' at " +
                                dataPoint.ToString() + " is missing.");
						}
						
						DataNode study = series.getParent();
						if (study == null)
						{
							throw new java.lang.IllegalArgumentException(
								"Image at " +
                                dataPoint.ToString() + 
								" has no parent Study.");
						}
						
						string studyUid = 
							study.getStringAt(Dicom.studyInstanceUid, 0, null);
						
						if (studyUid == null || 
							StringImpl.equals(studyUid, ""))
						{
							throw new java.lang.IllegalArgumentException(
								"Image 'StudyInstanceUid' at " +
                                dataPoint.ToString() + " is missing.");
						}
						
						string classUid = image.getStringAt(Dicom.sopClassUid, 0, null);

						if (classUid == null || 
							StringImpl.equals(classUid, ""))
						{
							throw new java.lang.IllegalArgumentException(
								"Image 'SopClassUid' at " +
                                dataPoint.ToString() + " is missing.");
						}
						
						string instanceUid = 
							image.getStringAt(Dicom.sopInstanceUid, 0, null);
						
						if (instanceUid == null || 
							StringImpl.equals(instanceUid, ""))
						{
							throw new java.lang.IllegalArgumentException(
								"Image 'SopInstanceUid' at " +
                                dataPoint.ToString() + " is missing.");
						}
						
						// Each point first gets its own state, which is then kept apart or merged
						// into its study's state.
						DataNode newState = 
							(DataNode)SoftcopyPresentation.Provider.infoset.
							createDataSet(PRESENTATION_STATE);
						
						// The character set is carried over so strings keep their encoding.
						if (presentation.contains(Dicom.specificCharacterSet))
						{
							newState.set(presentation.get(Dicom.specificCharacterSet));
						}

						// The new state references the image, and the frame when one is given,
						// under its series.
						SoftcopyPresentation.Provider.updateRefSeriesSequence(
							newState, seriesUid, classUid, instanceUid, frameNumber);
						
						// image3d false and instance number -1, since this overload never produces
						// pseudo references.
						this.mergeSequences(
							presentation, newState, false, 
							classUid, instanceUid, frameNumber, -1);
						
						this.copyPrivateAttributes(presentation, newState);
						
						// Date, time, LUT shape and graphic layers are filled before the state is
						// compared or merged.
						SoftcopyPresentation.Provider.ensureMergedContent(
							newState);

						// The first state of each study becomes that study's state; later states
						// are merged into it when allowed.
						if (!hashtable.containsKey(studyUid))
						{
							hashtable.put(studyUid, newState);
						}
						else
						{
							DataNode studyState = 
								(DataNode)hashtable.get(studyUid);
							
							if (!this.mergeAllowed(studyState, newState))
							{
								// A state that cannot be merged goes straight into the caller's
								// list, ahead of all study states.
								states.add(newState);
							}
							else
							{
								this.merge(studyState, newState);

								// The study state also references the merged image, so its series
								// references cover every merged image.
								SoftcopyPresentation.Provider.updateRefSeriesSequence(
									studyState, seriesUid, classUid, instanceUid, frameNumber);
							}
						}
					}

					// Study states follow the hashtable's iteration order, which is not the order
					// of the points.
					java.util.Iterator iterator = hashtable.keySet().iterator();
					
					while (iterator.hasNext())
					{
						DataNode studyState = 
							(DataNode)hashtable.get(iterator.next());
						
						// Redundant item references are dropped before the study state is handed
						// out.
						this.verifyReferencedSequences(studyState);
						states.add(studyState);
					}
				}
			}

			/// <summary>
			/// The first item becomes flat attributes on the destination when it has none;
			/// remaining items stay in the sequence.
			/// </summary>
			private static void mergeSpatialTrafos(DataNode source, 
				DataNode dest, int seqTag)
			{
				if (!source.contains(seqTag))
				{
					return;
				}

				// The source sequence is copied so removing its first item does not change the
				// source.
				SequenceAttribute sequenceAttribute = (SequenceAttribute)
					source.get(seqTag).copy();

				if (sequenceAttribute.size() == 0)
				{
					return;
				}

				// The first item is flattened into the destination only when the destination has
				// no flat rotation yet.
				if (dest.get(Dicom.imageRotation) == null)
				{
					DataSet dataSet = sequenceAttribute.get(0);

					java.util.Iterator iterator = dataSet.iterator();

					while (iterator.hasNext())
					{
						DataAttribute dataAttribute = (DataAttribute)iterator.next();
						
						dest.set(
							(DataAttribute)dataAttribute.copy());
					}

					// The flattened item is removed so it is not added to the sequence as well.
					sequenceAttribute.remove(0);
				}

				if (sequenceAttribute.size() == 0)
				{
					return;
				}
				// Remaining items are kept as a sequence, appended to any sequence the destination
				// already has.
				if (!dest.contains(seqTag))
				{
					dest.set(sequenceAttribute);
				}
				else
				{
					SequenceAttribute destSequence = 
						(SequenceAttribute)dest.get(seqTag);
					
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						destSequence.add(
							sequenceAttribute.get(i));
					}
				}
			}

			private static void mergeModalityGlTrafos(DataNode source, 
				DataNode dest, int seqTag)
			{
				if (!source.contains(seqTag))
				{
					return;
				}

				SequenceAttribute sequenceAttribute = (SequenceAttribute)
					source.get(seqTag).copy();

				if (sequenceAttribute.size() == 0)
				{
					return;
				}
				
				// The first item is flattened only when the destination has no modality LUT
				// sequence and no rescale intercept.
				if (!dest.contains(Dicom.modalityLutSequence) && !dest.contains(Dicom.rescaleIntercept))
				{
					DataSet dataSet = sequenceAttribute.get(0);

					java.util.Iterator iterator = dataSet.iterator();

					while (iterator.hasNext())
					{
						DataAttribute dataAttribute =
							(DataAttribute)iterator.next();

						dest.set(
							(DataAttribute)dataAttribute.copy());
					}

					sequenceAttribute.remove(0);
				}

				if (sequenceAttribute.size() == 0)
				{
					return;
				}
				if (!dest.contains(seqTag))
				{
					dest.set(sequenceAttribute);
				}
				else
				{
					SequenceAttribute destSequence = 
						(SequenceAttribute)dest.get(seqTag);
					
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						destSequence.add(
							sequenceAttribute.get(i));
					}
				}
			}

			private static void mergePresentationLUT(DataNode source, 
				DataNode dest)
			{
				int tag = Dicom.presentationLutSequence;
				int tag2 = Dicom.presentationLutShape;
				// Same rules as copyPresentationLUT, but the LUT sequence is copied without
				// rewriting its descriptors.
				if (!source.contains(tag) && !source.contains(tag2))
				{
				}
				else if ((source.contains(tag) && dest.contains(tag2)) || 
					(source.contains(tag2) && dest.contains(tag)))
				{
					SoftcopyPresentation.Provider.logger.
						warn(
						"Only one of the Presentation LUT Sequence or Shape can be presented.");
				}
				else
				{
					if (source.contains(tag))
					{
						if (dest.contains(tag))
						{
							// An existing LUT sequence in the destination is kept, and the shape
							// branch below is skipped too.
							return;
						}

						SequenceAttribute sequenceAttribute = (SequenceAttribute)
							source.get(tag).copy();

						dest.set(sequenceAttribute);
					}

					if (source.contains(tag2))
					{
						if (dest.contains(tag2) && 
							!StringImpl.equals(dest.getStringAt(tag2, 0, ""), 
							source.getStringAt(tag2, 0, "")))
						{
							SoftcopyPresentation.Provider.logger.
								warn(
								"Only one of Presentation LUT Shape can be applied.");
						}
						else
						{
							// The source's shape attribute is set into the destination without
							// copying it first.
							dest.set(source.get(tag2));
						}
					}
				}
			}

			/// <summary>
			/// Prefers a bitmap shutter as the flat shutter and converts its plane id back to a
			/// group number.
			/// </summary>
			private void mergeDisplayShutters(DataNode source, DataNode dest, 
				int seqTag)
			{
				if (!source.contains(seqTag))
				{
					return;
				}

				SequenceAttribute sequenceAttribute = (SequenceAttribute)
					source.get(seqTag).copy();

				if (sequenceAttribute.size() == 0)
				{
					return;
				}

				// A shutter is flattened only when the destination has no flat shutter shape yet.
				if (dest.get(Dicom.shutterShape) == null)
				{
					int index = -1;
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						DataSet shutter = sequenceAttribute.get(i);
						
						string shape = shutter.getStringAt(
							Dicom.shutterShape, 0, "");

						if (StringImpl.equalsIgnoreCase(shape, "BITMAP"))
						{
							index = i;
							break;
						}
					}

					// Without a bitmap shutter, the first shutter is flattened.
					if (index == -1)
					{
						index = 0;
					}
					
					DataSet dataSet = sequenceAttribute.get(index);

					java.util.Iterator iterator = dataSet.iterator();
					while (iterator.hasNext())
					{
						DataAttribute dataAttribute = (DataAttribute)iterator.next();

						if (dataAttribute.tag() == Dicom.overlayPlaneId)
						{
							// Plane id 2 becomes shutter overlay group 0x6002; an id with no group
							// throws.
							int overlayPlaneGroup = 
								this.getOverlayPlaneGroup(
								int.Parse("" + dataAttribute.getAt(0)));
							
							dest.setAt(Dicom.shutterOverlayGroup, 0, overlayPlaneGroup);
						}
						else
						{
							dest.set(
								(DataAttribute)dataAttribute.copy());
						}
					}

					// The flattened shutter is removed from the copy so it is not also kept as a
					// sequence item.
					sequenceAttribute.remove(index);
				}

				if (sequenceAttribute.size() == 0)
				{
					return;
				}
				if (!dest.contains(seqTag))
				{
					dest.set(sequenceAttribute);
				}
				else
				{
					SequenceAttribute destSequence =
						(SequenceAttribute)dest.get(seqTag);
					
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						destSequence.add(
							sequenceAttribute.get(i));
					}
				}
			}

			/// <summary>
			/// Planes with a non-zero bit position keep only their layer attribute.
			/// </summary>
			private void mergeOverlayPlanes(DataNode source, DataNode dest)
			{
				// Planes come from the source's sequence if present, otherwise from its flat
				// repeating-group tags.
				SequenceAttribute overlayPlanes =
					this.getOverlayPlanes(source);

				if (overlayPlanes == null || overlayPlanes.size() == 0)
				{
				}
				else
				{
					SoftcopyPresentation.Provider.validateOverlaysCount(
						overlayPlanes.size());

					// A new sequence replaces any overlay sequence the destination already had.
					SequenceAttribute sequenceAttribute = 
						(SequenceAttribute)
                        source.infospace().createDataAttribute(
						Dicom.overlayPlaneSequence);

					for (int i = 0; i < overlayPlanes.size(); i++)
					{
						DataSet dataSet = overlayPlanes.get(i);

						DataSet overlay =
                            source.infospace().createDataSet(
							Dicom.OverlayPlane);

						// A missing bit position reads as 0, so such a plane keeps all its
						// attributes.
						int bitPosition = dataSet.getIntAt(
							Dicom.overlayBitPosition, 0, 0);

						java.util.Iterator iterator = 
							dataSet.iterator();

						while (iterator.hasNext())
						{
							DataAttribute dataAttribute = 
								(DataAttribute)iterator.next();

							// A plane with bit position 12 keeps only its activation layer; one
							// with bit position 0 keeps everything.
							if (bitPosition == 0 || dataAttribute.tag() == 
								Dicom.overlayActivationLayer)
							{
								// The source's attribute object itself is set into the new plane,
								// not a copy.
								overlay.set(dataAttribute);
							}
						}

						sequenceAttribute.add(overlay);
					}

					dest.set(sequenceAttribute);
				}
			}

			private static bool hasChildren(DataSet ga)
			{
				// An annotation has children when it carries a nested annotation sequence.
				return ga != null && ga.contains(Dicom.graphicAnnotationSequence);
			}

			/// <summary>
			/// Flattens children recursively, pointing each at its parent id and giving parents new
			/// ids from the shared counter; child sequences are removed from the parent.
			/// </summary>
			private static java.util.ArrayList getGAChildren(DataSet parent, 
				int[] id)
			{
				java.util.ArrayList result;
				if (!SoftcopyPresentation.Provider.hasChildren(parent))
				{
					result = null;
				}
				else
				{
					java.util.ArrayList arrayList = new java.util.ArrayList();

					SequenceAttribute sequenceAttribute = (SequenceAttribute)
						parent.get(Dicom.graphicAnnotationSequence);

					// A parent without an id is taken as id 1.
					int parentId = parent.getIntAt(Dicom.graphicAnnotationId, 0, 1);
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						DataSet dataSet = sequenceAttribute.get(i);
						if (dataSet == null)
						{
							continue;
						}

						// The parent id is written as a short, matching the ids handed out by the
						// counter.
						dataSet.setAt(
							Dicom.graphicAnnotationParentId, 0, (short)parentId);

						arrayList.add(dataSet);
						if (!SoftcopyPresentation.Provider.hasChildren(dataSet))
						{
							continue;
						}

						// id is a one-element array used as a counter shared across recursion
						// levels; a top parent given 1 leaves 2 for its first child that has
						// children of its own.
						dataSet.setAt(
							Dicom.graphicAnnotationId, 0, (short)id[0]);

						id[0]++;

						java.util.ArrayList gaChildren = 
							SoftcopyPresentation.Provider.getGAChildren(dataSet, id);
						if (gaChildren == null)
						{
							continue;
						}

						arrayList.addAll(gaChildren);
					}

					// The nested sequence is removed once its items are collected, so the
					// flattened list and the parent do not both hold them.
					parent.remove(Dicom.graphicAnnotationSequence);
					result = arrayList;
				}

				return result;
			}

			private static bool isValidType(string graphicType)
			{
				bool result;
				if (graphicType == null)
				{
					result = false;
				}
				else
				{
					// These five types are stored as they are; verifyGraphicType converts every
					// other type to POLYLINE.
					result = StringImpl.equalsIgnoreCase(graphicType, "POINT") || 
						StringImpl.equalsIgnoreCase(graphicType, "POLYLINE") || 
						StringImpl.equalsIgnoreCase(graphicType, "INTERPOLATED") || 
						StringImpl.equalsIgnoreCase(graphicType, "CIRCLE") || 
						StringImpl.equalsIgnoreCase(graphicType, "ELLIPSE");
				}

				return result;
			}

			private static void setGraphicConstraint(DataSet graphic)
			{
				if (!graphic.contains(Dicom.graphicType) || 
					graphic.get(Dicom.graphicType).size() == 0)
				{
				}
				else
				{
					string graphicType = graphic.getStringAt(Dicom.graphicType, 0);
					
					string constraint = graphic.getStringAt(
						Dicom.graphicConstraint, 0, null);
					
					if (constraint == null)
					{
						// A missing constraint is set to the graphic type, such as ANGLE for an
						// angle.
						graphic.setAt(Dicom.graphicConstraint, 0, graphicType);
					}
					else if (!StringImpl.equalsIgnoreCase(constraint, graphicType))
					{
						SoftcopyPresentation.Provider.logger.
							warn(
							"Wrong graphic constraint for graphic of type '" + 
							graphicType + "'.");
						
						// A conflicting constraint is overwritten with the type after a warning.
						graphic.setAt(Dicom.graphicConstraint, 0, graphicType);
					}
				}
			}

			/// <summary>
			/// Valid data holds at least two points as x,y pairs.
			/// </summary>
			private static bool isValidGraphicData(float[] data)
			{
				int length = data.Length;
				bool result;
				// Six values (three points) are valid; five values, or only two (one point), are
				// not.
				if (length % 2 != 0 || length < 4)
				{
					SoftcopyPresentation.Provider.logger.warn(
						"Invalid graphic data.");

					result = false;
				}
				else
				{
					result = true;
				}

				return result;
			}

			private static bool isPolygon(DataSet graphic)
			{
				bool result;
				if (graphic == null)
				{
					result = false;
				}
				else
				{
					DataAttribute dataAttribute = graphic.get(Dicom.graphicData);
					float[] array = 
						(float[])dataAttribute.toArray(new float[0]);
				
					if (!SoftcopyPresentation.Provider.isValidGraphicData(
						array))
					{
						result = false;
					}
					else
					{
						// The outline is closed when the first and last x and y each differ by
						// less than EPSILON.
						result = Math.Abs(
							array[0] - array[array.Length - 2]) < EPSILON && 
							Math.Abs(
							array[1] - array[array.Length - 1]) < EPSILON;
					}
				}

				return result;
			}

			/// <summary>
			/// Appends the first point when the last one differs by 0.0001 or more, closing the
			/// outline.
			/// </summary>
			private static void closePolygon(DataSet graphic)
			{
				if (graphic == null || !graphic.contains(Dicom.graphicData))
				{
					return;
				}

				string graphicType = graphic.getStringAt(
					Dicom.graphicType, 0, "");

				// Only POLYGON and POLYLINE graphics are closed.
				if (!StringImpl.equals(graphicType, "POLYGON") && 
					!StringImpl.equals(graphicType, "POLYLINE"))
				{
					return;
				}

				DataAttribute dataAttribute = graphic.get(Dicom.graphicData);
				
				float[] array = 
					(float[])dataAttribute.toArray(new float[0]);
				
				if (!SoftcopyPresentation.Provider.isValidGraphicData(array))
				{
					return;
				}

				int length = array.Length;
				
				if (Math.Abs(array[0] - array[length - 2]) < EPSILON && 
					Math.Abs(array[1] - array[length - 1]) < EPSILON)
				{
					return;
				}

				// Points (0,0), (4,0) and (4,3) get (0,0) appended, giving eight values.
				float[] closed = new float[length + 2];
				
				Array.Copy(array, 0, closed, 0, length);
				closed[length] = closed[0];
				closed[length + 1] = closed[1];
				
				graphic.set(Dicom.graphicData, closed);
			}

			private static java.awt.geom.Point2D[] getRectangleCorners(DataSet graphic)
			{
				DataAttribute dataAttribute = graphic.get(Dicom.graphicData);
				
				float[] array = 
					(float[])dataAttribute.toArray(new float[0]);

				java.awt.geom.Point2D[] result;
				if (!SoftcopyPresentation.Provider.isValidGraphicData(array))
				{
					result = null;
				}
				else
				{
					// The loop starts at the first point and tracks the bounding box of all
					// points.
					float minX = array[0];
					float minY = array[1];
					float maxX = minX;
					float maxY = minY;
					for (int i = 0; i < array.Length; i += 2)
					{
						minX = ((minX < array[i]) ? minX : array[i]);
						maxX = ((maxX > array[i]) ? maxX : array[i]);
						minY = ((minY < array[i + 1]) ? minY : array[i + 1]);
						maxY = ((maxY > array[i + 1]) ? maxY : array[i + 1]);
					}

					java.awt.geom.Point2D[] corners = new java.awt.geom.Point2D[2];
					// The corners are the bounding box's top-left and bottom-right: points (1,6),
					// (5,2) and (3,4) give (1,2) and (5,6).
					corners[0] = new java.awt.geom.Point2D.Float(minX, minY);
					corners[1] = new java.awt.geom.Point2D.Float(maxX, maxY);
					
					result = corners;
				}

				return result;
			}

			/// <summary>
			/// Rewrites the points as a closed five-point rectangle through the bounding box
			/// corners.
			/// </summary>
			private static void completeRectangle(DataSet graphic)
			{
				java.awt.geom.Point2D[] rectangleCorners = 
					SoftcopyPresentation.Provider.getRectangleCorners(graphic);

				if (rectangleCorners == null || rectangleCorners.Length != 2)
				{
				}
				else
				{
					float x1 = (float)rectangleCorners[0].getX();
					float y1 = (float)rectangleCorners[0].getY();
					float x2 = (float)rectangleCorners[1].getX();
					float y2 = (float)rectangleCorners[1].getY();
					
					float[] array = new float[10];
					
					// Each chained assignment writes both the first and the last point, which
					// closes the rectangle.
					array[0] = (array[array.Length - 2] = x1);
					array[1] = (array[array.Length - 1] = y1);
					// Corners (1,2) and (5,6) give (1,2), (5,2), (5,6), (1,6) and (1,2).
					array[2] = x2;
					array[3] = y1;
					array[4] = x2;
					array[5] = y2;
					array[6] = x1;
					array[7] = y2;
					
					graphic.set(Dicom.graphicData, array);
					graphic.setAt(Dicom.numberOfGraphicPoints, 0, 5);
				}
			}

			/// <summary>
			/// Reduces the points to the two bounding box corners.
			/// </summary>
			private static void convertToRectangle(DataSet graphic)
			{
				java.awt.geom.Point2D[] rectangleCorners = 
					SoftcopyPresentation.Provider.getRectangleCorners(graphic);
				
				if (rectangleCorners == null || rectangleCorners.Length != 2)
				{
				}
				else
				{
					float[] array = new float[4];
					// Corners (1,2) and (5,6) give the four values 1, 2, 5 and 6.
					array[0] = (float)rectangleCorners[0].getX();
					array[1] = (float)rectangleCorners[0].getY();
					array[2] = (float)rectangleCorners[1].getX();
					array[3] = (float)rectangleCorners[1].getY();
					
					graphic.set(Dicom.graphicData, array);
					graphic.setAt(Dicom.numberOfGraphicPoints, 0, 2);
				}
			}

			/// <summary>
			/// Maps stored polylines back to internal types using the constraint; an unconstrained
			/// closed polyline becomes a polygon.
			/// </summary>
			private static void translateGraphicTypes(DataSet ga)
			{
				if (ga == null || !ga.contains(Dicom.graphicObjectSequence))
				{
				}
				else
				{
					SequenceAttribute sequenceAttribute = 
						(SequenceAttribute)ga.get(Dicom.graphicObjectSequence);
					
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						DataSet dataSet = sequenceAttribute.get(i);
						// Only POLYLINE graphics are translated; every other type is left as
						// stored.
						if (!StringImpl.equalsIgnoreCase(
							dataSet.getStringAt(Dicom.graphicType, 0, ""), 
							"POLYLINE"))
						{
						}
						else
						{
							string text = null;
							
							string constraint = 
								dataSet.getStringAt(Dicom.graphicConstraint, 0, null);

							// Without a constraint, a closed polyline becomes a polygon and an
							// open one stays a polyline.
							if (constraint == null)
							{
								if (SoftcopyPresentation.Provider.isPolygon(
									dataSet))
								{
									text = "POLYGON";
								}
							}
							else if (StringImpl.equalsIgnoreCase(
								constraint, "SUPPLANGLE"))
							{
								text = "SUPPLANGLE";
								
								// The extra point written by convertSupplementaryAngleToDicom is
								// removed.
								SoftcopyPresentation.Provider.convertDicomToSupplementaryAngle(
									dataSet);
							}
							else if (StringImpl.equalsIgnoreCase(
								constraint, "ANGLE"))
							{
								text = "ANGLE";
							}
							else if (StringImpl.equalsIgnoreCase(
								constraint, "ARC"))
							{
								text = "ARC";
							}
							else if (StringImpl.equalsIgnoreCase(
								constraint, "POLYSEGMENT"))
							{
								text = "POLYSEGMENT";
							}
							else if (StringImpl.equalsIgnoreCase(
								constraint, "RECTANGLE") || 
								SoftcopyPresentation.Provider.isPolygon(
								dataSet))
							{
								text = "POLYGON";
								if (StringImpl.equalsIgnoreCase(
									constraint, "RECTANGLE"))
								{
									SoftcopyPresentation.Provider.
										convertToRectangle(dataSet);
								}
							}

							// A polyline whose constraint matches none of the above keeps the
							// POLYLINE type.
							if (text != null)
							{
								dataSet.setAt(
									Dicom.graphicType, 0, text);
							}
						}
					}
				}
			}

			/// <summary>
			/// Stores internal types as polylines with a constraint naming the original type;
			/// missing types default to polyline unless the other attribute is present.
			/// </summary>
			private static void verifyGraphicType(DataSet ga)
			{
				if (ga == null || !ga.contains(Dicom.graphicObjectSequence))
				{
				}
				else
				{
					SequenceAttribute sequenceAttribute = 
						(SequenceAttribute)ga.get(Dicom.graphicObjectSequence);
					
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						DataSet dataSet = sequenceAttribute.get(i);
						string graphicType = 
							dataSet.getStringAt(Dicom.graphicType, 0, null);
						
						// A graphic with no type becomes a polyline unless it has a marker type.
						if (graphicType == null)
						{
							if (!dataSet.contains(Dicom.graphicMarkerType))
							{
								dataSet.setAt(Dicom.graphicType, 0, 
									"POLYLINE");
							}
						}
						else
						{
							if (SoftcopyPresentation.Provider.isValidType(graphicType))
							{
								// Types that are stored as they are need no constraint.
								continue;
							}

							if (StringImpl.equalsIgnoreCase(
								graphicType, "ANGLE") || 
								StringImpl.equalsIgnoreCase(
								graphicType, "ARC") || 
								StringImpl.equalsIgnoreCase(
								graphicType, "POLYSEGMENT"))
							{
								// The constraint records the internal type so
								// translateGraphicTypes can restore it on reading.
								SoftcopyPresentation.Provider.
									setGraphicConstraint(dataSet);
							}
							else if (StringImpl.equalsIgnoreCase(
								graphicType, "SUPPLANGLE"))
							{
								
								// The extra point is written before the constraint is set.
								SoftcopyPresentation.Provider.
									convertSupplementaryAngleToDicom(dataSet);
								SoftcopyPresentation.Provider.
									setGraphicConstraint(dataSet);
							}
							else if (StringImpl.equalsIgnoreCase(
								graphicType, "RECTANGLE"))
							{
								SoftcopyPresentation.Provider.
									setGraphicConstraint(dataSet);
								// The rectangle is written as a closed five-point outline under
								// the RECTANGLE constraint; reading it back turns it into a
								// POLYGON with two corner points.
								SoftcopyPresentation.Provider.completeRectangle(
									dataSet);
							}
							else if (StringImpl.equalsIgnoreCase(
								graphicType, "POLYGON"))
							{
								if (StringImpl.equalsIgnoreCase(
									dataSet.getStringAt(
									Dicom.graphicConstraint, 0, ""), "RECTANGLE"))
								{
									SoftcopyPresentation.Provider.
										completeRectangle(dataSet);
								}
								else
								{
									// Closing the outline lets translateGraphicTypes recognise it
									// as a polygon again, since a plain polygon gets no constraint
									// here.
									SoftcopyPresentation.Provider.
										closePolygon(dataSet);
								}
							}

							// Every remaining type, including unknown ones without a constraint,
							// is stored as POLYLINE.
							dataSet.setAt(Dicom.graphicType, 0, "POLYLINE");
						}
					}
				}
			}

			/// <summary>
			/// Writes an extra point beyond the vertex along the first arm: with factor 0.25, first
			/// (0,0) and vertex (4,0) it is (6,0).
			/// </summary>
			private static void convertSupplementaryAngleToDicom(DataSet go)
			{
				// The factor defaults to 0.25 when the arc radius is missing; the data must hold
				// at least three points.
				double factor = go.getDoubleAt(Dicom.graphicAngleArcRadius, 0, 0.25);
				float[] array = 
					(float[])go.get(Dicom.graphicData).toArray();
				
				float[] first = new float[] { array[0], array[1] };
				
				float[] vertex = new float[] { array[2], array[3] };
				
				float[] last = new float[] { array[4], array[5] };
				
				float[] offset = new float[2];
				
				// The offset is 2 × factor times the arm from the first point to the vertex.
				offset[0] = (float)(2.0 * factor * 
					(vertex[0] - first[0]));

				offset[1] = (float)(2.0 * factor * 
					(vertex[1] - first[1]));

				float[] extension = new float[2];
				
				extension[0] = vertex[0] + offset[0];
				extension[1] = vertex[1] + offset[1];

				float[] converted = new float[8];
				
				// Stored order: first point, extension point, vertex, last point.
				converted[0] = first[0];
				converted[1] = first[1];
				converted[2] = extension[0];
				converted[3] = extension[1];
				converted[4] = vertex[0];
				converted[5] = vertex[1];
				converted[6] = last[0];
				converted[7] = last[1];
				
				array = converted;
				go.set(Dicom.graphicData, array);
			}

			/// <summary>
			/// Drops the extra second point written by the reverse conversion; needs at least eight
			/// values.
			/// </summary>
			private static void convertDicomToSupplementaryAngle(DataSet go)
			{
				float[] array = (float[])
					go.get(Dicom.graphicData).toArray();
				
				float[] converted = new float[6];
				
				// From first (0,0), extension (6,0), vertex (4,0) and last (4,3), the extension is
				// dropped, leaving (0,0), (4,0) and (4,3).
				converted[0] = array[0];
				
				converted[1] = array[1];
				
				converted[2] = array[4];
				
				converted[3] = array[5];
				
				converted[4] = array[6];
				
				converted[5] = array[7];
				
				array = converted;
				
				go.set(Dicom.graphicData, array);
			}

			private static void mergeGraphicAnnotations(DataNode source, 
				DataNode dest, string classUid, string instanceUid, 
				int frameNumber, int seqTag)
			{
				// The flattened annotations are then each referenced to the image, and to the
				// frame when one is given.
				SequenceAttribute sequenceAttribute = 
					SoftcopyPresentation.Provider.mergeGraphicAnnotations(
					source, seqTag);

				if (sequenceAttribute == null)
				{
				}
				else
				{
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						SoftcopyPresentation.Provider.referenceImage(
							sequenceAttribute.get(i), classUid, 
							instanceUid, frameNumber);
					}

					// The result replaces any annotation sequence the destination held.
					dest.set(sequenceAttribute);
				}
			}

			private static void mergeGraphicAnnotations(DataNode source, 
				DataNode dest, int instanceNumber, int seqTag)
			{
				SequenceAttribute sequenceAttribute = 
					SoftcopyPresentation.Provider.mergeGraphicAnnotations(
					source, seqTag);

				if (sequenceAttribute == null)
				{
				}
				else
				{
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						// Each annotation is referenced to the pseudo image by instance number.
						SoftcopyPresentation.Provider.referencePseudoImage(
							sequenceAttribute.get(i), instanceNumber);
					}

					dest.set(sequenceAttribute);
				}
			}

			/// <summary>
			/// Works on a copy, numbering parents from 1 and appending their flattened children
			/// unless an equal item is already there.
			/// </summary>
			private static SequenceAttribute mergeGraphicAnnotations(
				DataNode source, int seqTag)
			{
				SequenceAttribute result;
				if (!source.contains(seqTag))
				{
					result = null;
				}
				else
				{
					// A copy is flattened, so the source's annotations keep their nesting.
					SequenceAttribute sequenceAttribute = (SequenceAttribute)
						source.get(seqTag).copy();

					if (sequenceAttribute.size() == 0)
					{
						result = null;
					}
					else
					{
						java.util.ArrayList arrayList = 
							new java.util.ArrayList();

						// The id counter starts at 1 for each call and is shared by the whole
						// recursion.
						int[] nextId = new int[] { 1 };

						for (int i = 0; i < sequenceAttribute.size(); i++)
						{
							DataSet dataSet = sequenceAttribute.get(i);
							
							// Types are converted to their stored forms before children are
							// collected.
							SoftcopyPresentation.Provider.
								verifyGraphicType(dataSet);
							
							if (!SoftcopyPresentation.Provider.hasChildren(dataSet))
							{
							}
							else
							{
								// Parents get new ids and getGAChildren writes them as parent ids
								// into their children, which is what collectGAChildren matches on
								// when reading back.
								dataSet.setAt(
									Dicom.graphicAnnotationId, 0, (short)nextId[0]);

								nextId[0]++;

								java.util.ArrayList gaChildren = 
									SoftcopyPresentation.Provider.getGAChildren(
									dataSet, nextId);

								if (gaChildren == null)
								{
								}
								else
								{
									arrayList.addAll(gaChildren);
								}
							}
						}

						for (int j = 0; j < arrayList.size(); j++)
						{
							DataSet child = (DataSet)
								arrayList.get(j);

							// Children get the same type conversion as top-level items.
							SoftcopyPresentation.Provider.
								verifyGraphicType(child);
							
							if (!sequenceAttribute.
								contains(child))
							{
								sequenceAttribute.add(child);
							}
						}

						result = sequenceAttribute;
					}
				}

				return result;
			}

			private static java.util.ArrayList getGraphicLayers(
				SequenceAttribute seq, bool modify)
			{
				java.util.ArrayList result;
				// A missing or empty sequence yields null rather than an empty list.
				if (seq == null || seq.size() == 0)
				{
					result = null;
				}
				else
				{
					java.util.ArrayList arrayList = new java.util.ArrayList();
					for (int i = 0; i < seq.size(); i++)
					{
						DataSet dataSet = seq.get(i);
						if (!dataSet.contains(Dicom.graphicLayer) || 
							dataSet.get(Dicom.graphicLayer).size() == 0)
						{
							// modify false skips unnamed items; modify true names them LAYER1 and
							// counts that layer.
							if (!modify)
							{
								continue;
							}

							dataSet.setAt(
								Dicom.graphicLayer, 0, GRAPHIC_LAYER);
						}
						
						string layer = 
							dataSet.getStringAt(Dicom.graphicLayer, 0);
						
						// Each layer name is listed once, in the order first seen.
						if (!arrayList.contains(layer))
						{
							arrayList.add(layer);
						}
					}

					result = arrayList;
				}

				return result;
			}

			private static java.util.ArrayList getOverlayPlaneLayers(
				DataNode state)
			{
				SequenceAttribute sequenceAttribute = 
					(SequenceAttribute)state.get(Dicom.overlayPlaneSequence);
				
				java.util.ArrayList result;
				// A missing or empty overlay sequence yields null, which validateGraphicLayers
				// reads as no overlay layers.
				if (sequenceAttribute == null || sequenceAttribute.size() == 0)
				{
					result = null;
				}
				else
				{
					java.util.ArrayList arrayList = new java.util.ArrayList();
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						DataSet dataSet = sequenceAttribute.get(i);
						// Planes without an activation layer use no layer.
						if (!dataSet.contains(Dicom.overlayActivationLayer) || 
							dataSet.get(Dicom.overlayActivationLayer).size() == 0)
						{
						}
						else
						{
							string layer = 
								dataSet.getStringAt(Dicom.overlayActivationLayer, 0);
							
							if (!arrayList.contains(layer))
							{
								arrayList.add(layer);
							}
						}
					}

					result = arrayList;
				}

				return result;
			}

			private static java.util.ArrayList getCurveLayers(
				DataNode state)
			{
				SequenceAttribute sequenceAttribute = 
					(SequenceAttribute)state.get(Dicom.curveSequence);
				
				java.util.ArrayList result;
				if (sequenceAttribute == null || sequenceAttribute.size() == 0)
				{
					result = null;
				}
				else
				{
					java.util.ArrayList arrayList = new java.util.ArrayList();
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						DataSet dataSet = sequenceAttribute.get(i);
						// Curves without an activation layer use no layer.
						if (!dataSet.contains(Dicom.curveActivationLayer) || 
							dataSet.get(Dicom.curveActivationLayer).size() == 0)
						{
						}
						else
						{
							string layer = 
								dataSet.getStringAt(Dicom.curveActivationLayer, 0);
							
							if (!arrayList.contains(layer))
							{
								arrayList.add(layer);
							}
						}
					}

					result = arrayList;
				}

				return result;
			}

			private static void createGraphicLayers(java.util.ArrayList layers,
				SequenceAttribute glseq)
			{
				// Nothing happens without a layer sequence or without layer names to add.
				if (glseq == null || layers == null || 
					layers.size() == 0)
				{
				}
				else
				{
					// Names already present are read with modify false, so existing layer items
					// are not renamed.
					java.util.ArrayList arrayList = 
						SoftcopyPresentation.Provider.getGraphicLayers(
						glseq, false);

					if (arrayList == null)
					{
						arrayList = new java.util.ArrayList();
					}
					
					for (int i = 0; i < layers.size(); i++)
					{
						string text = layers.get(i).ToString();
						if (!arrayList.contains(text))
						{
							DataSet dataSet = glseq.infospace().
								createDataSet(Dicom.GraphicLayer);
							
							dataSet.setAt(Dicom.graphicLayer, 0, text);
							dataSet.setAt(Dicom.graphicLayerOrder, 0, GRAPHIC_LAYER_ORDER);
							
							glseq.add(dataSet);
							// The new name is recorded so repeated names in the list create only
							// one layer item.
							arrayList.add(text);
						}
					}
				}
			}

			private static string DoubleDigitFormat(int val)
			{
				// 7 becomes "07" and 12 stays "12".
				return (val > 9) ? ("" + val) : ("0" + val);
			}

			/// <summary>
			/// Creation date and time are filled from the local clock when missing, then layers are
			/// created for every layer in use.
			/// </summary>
			private static void ensureMergedContent(DataNode state)
			{
				if (!state.contains(Dicom.presentationCreationDate))
				{
					java.util.Calendar instance = new java.util.GregorianCalendar();
					
					// Calendar field 1 is YEAR, 2 is MONTH, counted from 0 and hence the +1, and 5
					// is DAY_OF_MONTH, giving eight digits: year, month, day.
					string text = "" + instance.get(1) + 
						SoftcopyPresentation.Provider.DoubleDigitFormat(
						instance.get(2) + 1) + 
						SoftcopyPresentation.Provider.DoubleDigitFormat(
						instance.get(5));
					
					state.add(Dicom.presentationCreationDate, text);
				}

				if (!state.contains(Dicom.presentationCreationTime))
				{
					java.util.Calendar instance2 = 
						new java.util.GregorianCalendar();
					
					// Fields 11, 12 and 13 are HOUR_OF_DAY, MINUTE and SECOND, giving six digits
					// on a 24-hour clock.
					string val = 
						SoftcopyPresentation.Provider.DoubleDigitFormat(
						instance2.get(11)) + 
						SoftcopyPresentation.Provider.DoubleDigitFormat(
						instance2.get(12)) + 
						SoftcopyPresentation.Provider.DoubleDigitFormat(
						instance2.get(13));
					
					state.add(Dicom.presentationCreationTime, val);
				}

				if (!state.contains(Dicom.presentationLutSequence) && !state.contains(Dicom.presentationLutShape))
				{
					state.add(Dicom.presentationLutShape, IDENTITY);
				}

				// Layers are created only when annotations or overlays exist; curves alone do not
				// trigger it.
				if (!state.contains(Dicom.graphicAnnotationSequence) && !state.contains(Dicom.overlayPlaneSequence))
				{
				}
				else
				{
					SequenceAttribute sequenceAttribute;
					if (state.contains(Dicom.graphicLayerSequence))
					{
						sequenceAttribute = (SequenceAttribute)state.get(Dicom.graphicLayerSequence);
					}
					else
					{
						sequenceAttribute = (SequenceAttribute)
							SoftcopyPresentation.Provider.infoset.
							createDataAttribute(Dicom.graphicLayerSequence);

						state.set(sequenceAttribute);
					}
					// modify true names every annotation without a layer LAYER1, so that layer is
					// created below.
					java.util.ArrayList graphicLayers = 
						SoftcopyPresentation.Provider.getGraphicLayers(
						(SequenceAttribute)
						state.get(Dicom.graphicAnnotationSequence), true);

					java.util.ArrayList overlayPlaneLayers = 
						SoftcopyPresentation.Provider.getOverlayPlaneLayers(state);

					java.util.ArrayList curveLayers = 
						SoftcopyPresentation.Provider.getCurveLayers(state);

					// Layer items are created for annotation, overlay and curve layers in that
					// order, each name once.
					SoftcopyPresentation.Provider.createGraphicLayers(
						graphicLayers, sequenceAttribute);

					SoftcopyPresentation.Provider.createGraphicLayers(
						overlayPlaneLayers, sequenceAttribute);

					SoftcopyPresentation.Provider.createGraphicLayers(
						curveLayers, sequenceAttribute);
				}
			}

			private static void updateRefSeriesSequence(
				DataNode node, string seriesUid, string classUid, 
				string instanceUid, int frameNumber)
			{
				if (node == null)
				{
				}
				else
				{
					SequenceAttribute sequenceAttribute = 
						(SequenceAttribute)node.get(Dicom.referencedSeriesSequence);
					
					if (sequenceAttribute == null)
					{
						// A missing series sequence is created but attached only by the set at the
						// end.
						sequenceAttribute = (SequenceAttribute)
							SoftcopyPresentation.Provider.infoset.
							createDataAttribute(Dicom.referencedSeriesSequence);
					}
					
					DataSet dataSet = null;
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						DataSet item = sequenceAttribute.get(i);
						// The series item is matched on series UID; a missing UID reads as "".
						if (!StringImpl.equals(item.getStringAt(
							Dicom.seriesInstanceUid, 0, ""), seriesUid))
						{
						}
						else
						{
							dataSet = item;
							break;
						}
					}

					if (dataSet == null)
					{
						// A new series item is created for a series the state does not reference
						// yet.
						dataSet = SoftcopyPresentation.Provider.infoset.
							createDataSet("ImagesPerSeriesReference");
						
						dataSet.set(Dicom.seriesInstanceUid, seriesUid);
						
						sequenceAttribute.add(dataSet);
					}

					SoftcopyPresentation.Provider.referenceImage(
						dataSet, classUid, instanceUid, frameNumber);
					
					// The sequence is set every time, whether it was created here or already held
					// by the node.
					node.set(sequenceAttribute);
				}
			}

			private static void updateRefPseudoSeriesSequence(DataNode node, 
				string seriesUid, int instanceNumber, DataAttribute render3Dseq)
			{
				if (node == null)
				{
				}
				else
				{
					SequenceAttribute sequenceAttribute = 
						(SequenceAttribute)
						node.get(Dicom.referencedPseudoSeriesSequence);
					
					if (sequenceAttribute == null)
					{
						sequenceAttribute = (SequenceAttribute)
							SoftcopyPresentation.Provider.infoset.
							createDataAttribute(Dicom.referencedPseudoSeriesSequence);
					}
					
					DataSet dataSet = null;
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						DataSet item = sequenceAttribute.get(i);
						if (!StringImpl.equals(item.getStringAt(
							Dicom.seriesInstanceUid, 0, ""), seriesUid))
						{
						}
						else
						{
							dataSet = item;
							break;
						}
					}
					
					if (dataSet == null)
					{
						dataSet = SoftcopyPresentation.Provider.infoset.
							createDataSet("PseudoImagesPerSeriesReference");
						
						dataSet.set(Dicom.seriesInstanceUid, seriesUid);
						
						sequenceAttribute.add(dataSet);
					}

					// The render attribute is stored only when a new pseudo reference is created.
					SoftcopyPresentation.Provider.referencePseudoImage(
						dataSet, instanceNumber, render3Dseq);

					node.set(sequenceAttribute);
				}
			}

			/// <summary>
			/// Adds the image once per instance UID and appends the frame when one is given.
			/// </summary>
			private static void referenceImage(DataSet parent, string classUid,
				string instanceUid, int frameNumber)
			{
				if (parent == null)
				{
				}
				else
				{
					SequenceAttribute sequenceAttribute = 
						(SequenceAttribute)
						parent.get(Dicom.referencedImageSequence);
					
					if (sequenceAttribute == null)
					{
						sequenceAttribute = (SequenceAttribute)
							SoftcopyPresentation.Provider.infoset.
							createDataAttribute(Dicom.referencedImageSequence);
					}

					DataSet imageRef = null;
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						DataSet dataSet = sequenceAttribute.get(i);
						// The image is matched on instance UID alone; the class UID is only used
						// when a new reference is created.
						if (!StringImpl.equals(
							dataSet.getStringAt(Dicom.referencedSopInstanceUid, 0, ""), 
							instanceUid))
						{
						}
						else
						{
							imageRef = dataSet;
							break;
						}
					}

					if (imageRef == null)
					{
						imageRef = SoftcopyPresentation.Provider.
							createImageReference(classUid, instanceUid);

						sequenceAttribute.add(imageRef);
					}

					// A frame is added to the existing reference, so a reference built up frame by
					// frame lists every merged frame.
					if (frameNumber >= 0)
					{
						SoftcopyPresentation.Provider.
							addFrameReference(imageRef, frameNumber);
					}

					// A sequence created here is attached to the parent; an existing one is
					// already there.
					if (!parent.contains(Dicom.referencedImageSequence))
					{
						parent.set(sequenceAttribute);
					}
				}
			}

			private static void referencePseudoImage(DataSet parent,
				int instanceNumber, DataAttribute render3Dseq)
			{
				if (parent == null)
				{
				}
				else
				{
					SequenceAttribute sequenceAttribute = (SequenceAttribute)
						parent.get(Dicom.referencedPseudoImageSequence);
					
					if (sequenceAttribute == null)
					{
						sequenceAttribute = (SequenceAttribute)
							SoftcopyPresentation.Provider.infoset.
							createDataAttribute(Dicom.referencedPseudoImageSequence);
					}
					
					DataSet pseudoImageRef = null;
					for (int i = 0; i < sequenceAttribute.size(); i++)
					{
						DataSet dataSet = sequenceAttribute.get(i);
						// The pseudo image is matched on instance number; a missing number reads
						// as -1.
						if (dataSet.getIntAt(Dicom.instanceNumber, 0, -1) != instanceNumber)
						{
						}
						else
						{
							pseudoImageRef = dataSet;
							break;
						}
					}

					if (pseudoImageRef == null)
					{
						pseudoImageRef = SoftcopyPresentation.Provider.
							createPseudoImageReference(
							instanceNumber, render3Dseq);

						sequenceAttribute.add(pseudoImageRef);
					}
					
					// A sequence created here is attached to the parent; an existing one is
					// already there.
					if (!parent.contains(Dicom.referencedPseudoImageSequence))
					{
						parent.set(sequenceAttribute);
					}
				}
			}

			private static void referencePseudoImage(DataSet parent, 
				int instanceNumber)
			{
				SoftcopyPresentation.Provider.referencePseudoImage(
					parent, instanceNumber, null);
			}

			private static DataSet createImageReference(string classUid, 
				string instanceUid)
			{
				DataSet dataSet = SoftcopyPresentation.Provider.
					infoset.createDataSet("ImageReference");
				
				dataSet.set(Dicom.referencedSopClassUid, classUid);
				dataSet.set(Dicom.referencedSopInstanceUid, instanceUid);
				
				return dataSet;
			}

			private static void addFrameReference(DataSet imageRef, 
				int frameNumber)
			{
				if (frameNumber < 0)
				{
				}
				else
				{
					DataAttribute dataAttribute = 
						imageRef.get(Dicom.referencedFrameNumber);
					
					if (dataAttribute != null)
					{
						// The frame is appended to the existing frame list without checking for
						// repeats.
						dataAttribute.add(new java.lang.Integer(frameNumber));
						imageRef.set(dataAttribute);
					}
					else
					{
						imageRef.setAt(Dicom.referencedFrameNumber, 0, frameNumber);
					}
				}
			}

			private static DataSet createPseudoImageReference(
				int instanceNumber, DataAttribute render3Dseq)
			{
				DataSet dataSet = SoftcopyPresentation.Provider.
					infoset.createDataSet("PseudoImageReference");
				
				// The instance number is boxed before it is set.
				dataSet.set(Dicom.instanceNumber, new java.lang.Integer(instanceNumber));
				
				// The render attribute is attached only for 3D images; other pseudo references
				// carry the instance number alone.
				if (render3Dseq != null)
				{
					dataSet.set(render3Dseq);
				}

				return dataSet;
			}

			public void unReferenceImage(SequenceAttribute seq)
			{
				if (seq == null)
				{
				}
				else
				{
					for (int i = 0; i < seq.size(); i++)
					{
						DataSet dataSet = seq.get(i);
						dataSet.remove(Dicom.referencedImageSequence);
					}
				}
			}

			/// <summary>
			/// Equal when both hold the same tags with equal values; nested sequences compare
			/// regardless of order.
			/// </summary>
			public bool isEqual(DataSet set1, DataSet set2)
			{
				if (set1 == null && set2 == null)
				{
					return true;
				}

				if (set1 == null || set2 == null)
				{
					return false;
				}

				// Sets with different attribute counts are unequal before any value is compared.
				int[] tags1 = set1.tags();
				int[] tags2 = set2.tags();
				if (tags1.Length != tags2.Length)
				{
					return false;
				}

				for (int i = 0; i < tags1.Length; i++)
				{
					int tag = tags1[i];
					DataAttribute attribute1 = set1.get(tag);
					// Every tag of the first set must also be in the second; with equal counts
					// this means both hold the same tags.
					if (!set2.contains(tag))
					{
						return false;
					}

					DataAttribute attribute2 = set2.get(tag);
					// Nested sequences compare without regard to item order; all other attributes
					// compare by compareTo.
					if (attribute1 is SequenceAttribute &&
                        attribute2 is SequenceAttribute)
					{
						if (!this.isEqual((SequenceAttribute)
							attribute1, (SequenceAttribute)
							attribute2))
						{
							return false;
						}
					}
					else if (attribute1.compareTo(attribute2) 
						!= 0)
					{
						return false;
					}
				}
				
				return true;
			}

			/// <summary>
			/// Order-independent comparison: each item must match a distinct item of the other
			/// sequence.
			/// </summary>
			public bool isEqual(SequenceAttribute sequence1, 
				SequenceAttribute sequence2)
			{
				if (sequence1 == null && sequence2 == null)
				{
					return true;
				}

				if (sequence1 == null || sequence2 == null || 
					sequence1.size() != sequence2.size())
				{
					return false;
				}

				// Both sequences are copied, so removing matched items leaves the callers'
				// sequences unchanged.
				SequenceAttribute copy1 = 
					(SequenceAttribute)
					sequence1.copy();

				SequenceAttribute copy2 = 
					(SequenceAttribute)
					sequence2.copy();

				for (int i = 0; i < copy1.size(); i++)
				{
					// [A, B] against [B, A] is equal, while [A, A] against [A, B] is not, because
					// each match removes its item.
					int index = this.indexOf(
						copy2, 
						copy1.get(i));

					if (index < 0)
					{
						return false;
					}

                    copy2.
						remove(index);
				}

				return true;
			}

			public bool contains(SequenceAttribute seq, DataSet set)
			{
				return this.indexOf(seq, set) >= 0;
			}

			public int indexOf(SequenceAttribute seq, DataSet set)
			{
				// A linear scan with a full content comparison per item; the first equal item
				// wins.
				for (int i = 0; i < seq.size(); i++)
				{
					if (this.isEqual(seq.get(i), set))
					{
						return i;
					}
				}

				return -1;
			}
				
			public virtual SoftcopyPresentation.Provider.RefinementNotice 
				newNotice(DataNode state)
			{
				// Virtual factory for a notice tied to the given state.
				SoftcopyPresentation.Provider.RefinementNotice result = 
					new SoftcopyPresentation.Provider.RefinementNotice(this, state);
				
				return result;
			}

			/// <summary>
			/// A refiner is attached only when none exists and the image is not yet marked as fully
			/// loaded.
			/// </summary>
			public virtual void enableContentRefiner(DataNode node)
			{
				// A frame is resolved to its parent, so the refiner is kept on the image.
				DataNode imageNode = SoftcopyPresentation.Provider.image(node);
				// A file stamp of 0 means the image is not yet marked as loaded.
				if (SoftcopyPresentation.Provider.ContentRefiner.instance(
					imageNode) == null &&
                    imageNode.getIntAt(Dicom.referencedFileStamp, 0, 0) == 0)
				{
					// The refiner registers itself with the image in its constructor, so the
					// returned object need not be kept.
					this.newContentRefiner(imageNode);
				}
			}

			private static DataNode image(DataNode node)
			{
				DataNode result;
				// Only a node named exactly Frame is resolved to its parent; any other node is
				// returned as it is.
				if (StringImpl.equals(Dicom.Frame, node.name()))
				{
					result = node.getParent();
				}
				else
				{
					result = node;
				}
				return result;
			}

			public virtual void disableContentRefiner(DataNode node)
			{
				DataNode imageNode = SoftcopyPresentation.Provider.image(node);
				SoftcopyPresentation.Provider.ContentRefiner contentRefiner = 
					SoftcopyPresentation.Provider.ContentRefiner.instance(imageNode);
				
				if (contentRefiner != null)
				{
					// Disposing detaches the refiner from the image and drops its pending notices.
					contentRefiner.dispose();
				}
			}

			private SoftcopyPresentation.Provider.RefinementNotice getRefinementNotice(
				DataNode image, DataNode state)
			{
				// Returns null when no refiner is attached, which makes ensureNormalizedContent
				// skip all notice bookkeeping.
				SoftcopyPresentation.Provider.ContentRefiner contentRefiner =
					SoftcopyPresentation.Provider.ContentRefiner.instance(image);

				SoftcopyPresentation.Provider.RefinementNotice result;
				if (contentRefiner == null)
				{
					result = null;
				}
				else
				{
					// The notice is queued on the refiner and also returned, so derive can fill
					// its flags.
					result = contentRefiner.append(
						new SoftcopyPresentation.Provider.RefinementNotice(this, state));
                }

				return result;
			}

			public virtual SoftcopyPresentation.Provider.ContentRefiner 
				newContentRefiner(DataNode image)
			{
				SoftcopyPresentation.Provider.ContentRefiner result = 
					new SoftcopyPresentation.Provider.ContentRefiner(image);

				return result;
			}

			/// <summary>
			/// Like the view merge but keyed by image; 3D images get consecutive pseudo instance
			/// numbers from 1 and pseudo references.
			/// </summary>
			public virtual java.util.List merge(java.util.Map image2state)
			{
				// An empty map throws, unlike the view overload, which accepts an empty point
				// array.
				if (image2state == null || image2state.size() == 0)
				{
					throw new java.lang.IllegalArgumentException();
				}

				java.util.List arrayList = new java.util.ArrayList();
				java.util.Iterator iterator = image2state.keySet().iterator();
				
				// This uses the first key only to find the infoset; a second iterator walks all
				// images.
				if (SoftcopyPresentation.Provider.infoset == null)
				{
					SoftcopyPresentation.Provider.infoset = 
						((DataNode)iterator.next()).
						infospace().getInfosetByPrefix("dicom");
				}

				java.util.Hashtable hashtable = new java.util.Hashtable();
				
				// Pseudo instance numbers count only 3D images, in the map's key order.
				int instanceNumber = 0;
				java.util.Iterator imageIterator = image2state.keySet().iterator();
				
				while (imageIterator.hasNext())
				{
					DataNode image = (DataNode)imageIterator.next();
					if (image == null)
					{
						continue;
					}

					// An image that holds the render attribute is treated as 3D.
					DataAttribute render3D = 
						image.get(RENDER3D_TAG);
					
					bool is3D = render3D != null;

					DataNode sourceState = (DataNode)
						image2state.get(image);
					
					// Images without a state in the map are skipped.
					if (sourceState == null)
					{
						continue;
					}

					int frameNumber = -1;
					
					if (SoftcopyPresentation.Provider.isDerivedFrom(image, 
						Dicom.Frame))
					{
						frameNumber = image.getIntAt(Dicom.frameNumber, 0);
						image = image.getParent();
					}
					
					DataNode series = image.getParent();
					if (series == null)
					{
						throw new java.lang.IllegalArgumentException(
							"Image has no parent Series.");
					}
					
					string seriesUid = 
						series.getStringAt(Dicom.seriesInstanceUid, 0, null);
					
					if (seriesUid == null || StringImpl.equals(seriesUid, ""))
					{
						throw new java.lang.IllegalArgumentException(
							"Image 'SeriesInstanceUid' is missing.");
					}
					
					DataNode study = 
						series.getParent();
					
					if (study == null)
					{
						throw new java.lang.IllegalArgumentException(
							"Image has no parent Study.");
					}
					
					string studyUid = 
						study.getStringAt(Dicom.studyInstanceUid, 0, null);
					
					if (studyUid == null || 
						StringImpl.equals(studyUid, ""))
					{
						throw new java.lang.IllegalArgumentException(
							"Image 'StudyInstanceUid' is missing.");
					}
					
					string classUid = image.getStringAt(
						Dicom.sopClassUid, 0, null);

					if (classUid == null || 
						StringImpl.equals(classUid, ""))
					{
						throw new java.lang.IllegalArgumentException(
							"Image 'SopClassUid' is missing.");
					}

					string instanceUid =
						image.getStringAt(Dicom.sopInstanceUid, 0, null);

					if (instanceUid == null ||
						StringImpl.equals(instanceUid, ""))
					{
						throw new java.lang.IllegalArgumentException(
							"Image 'SopInstanceUid' is missing.");
					}

					DataNode newState = 
						(DataNode)SoftcopyPresentation.Provider.infoset.
						createDataSet(PRESENTATION_STATE);

					if (sourceState.contains(Dicom.specificCharacterSet))
					{
						newState.set(sourceState.get(Dicom.specificCharacterSet));
					}
					
					if (is3D)
					{
						// Pre-increment, so the first 3D image gets instance number 1.
						instanceNumber++;
						SoftcopyPresentation.Provider.updateRefPseudoSeriesSequence(
							newState, seriesUid, instanceNumber, render3D);
					}
					else
					{
						// A 2D image is referenced through its series, with the frame number when
						// it is a frame.
						SoftcopyPresentation.Provider.updateRefSeriesSequence(
							newState, seriesUid, classUid, 
							instanceUid, frameNumber);
					}

					// The instance number is only used when is3D is true.
					this.mergeSequences(
						sourceState, newState, is3D, 
						classUid, instanceUid, frameNumber, instanceNumber);

					this.copyPrivateAttributes(sourceState, newState);
					
					SoftcopyPresentation.Provider.ensureMergedContent(newState);

					// The first state of each study becomes the study state; later ones are merged
					// into it when allowed.
					if (!hashtable.containsKey(studyUid))
					{
						hashtable.put(studyUid, newState);
					}
					else
					{
						DataNode studyState = 
							(DataNode)hashtable.get(studyUid);
						
						if (!this.mergeAllowed(studyState, newState))
						{
							// A state that cannot be merged is listed on its own, ahead of all
							// study states.
							arrayList.add(newState);
						}
						else
						{
							this.merge(studyState, newState);

							// The study state also references the merged image, through a pseudo
							// series for 3D images.
							if (is3D)
							{
								SoftcopyPresentation.Provider.updateRefPseudoSeriesSequence(
									studyState, seriesUid, instanceNumber, render3D);
							}
							else
							{
								SoftcopyPresentation.Provider.updateRefSeriesSequence(
									studyState, seriesUid, classUid, 
									instanceUid, frameNumber);
							}
						}
					}
				}

				java.util.Iterator studyIterator = hashtable.keySet().iterator();
				
				while (studyIterator.hasNext())
				{
					DataNode studyState = (DataNode)
						hashtable.get(studyIterator.next());

					// Unlike the view overload, study states are added without
					// verifyReferencedSequences.
					arrayList.add(studyState);
				}

				return arrayList;
			}

			/// <summary>
			/// Merges each state sequence by its own rule and references the rest to the image or
			/// pseudo image; graphic layers get no references.
			/// </summary>
			private void mergeSequences(DataNode source, DataNode dest, 
				bool image3d, string classUid, string instanceUid, 
				int frameNumber, int instanceNumber)
			{
				for (int i = 0; i < this.getStateSequences().Length; i++)
				{
					int seqTag = this.getStateSequences()[i];
					// Shutters and spatial transforms are merged into flat attributes; each is
					// handled once and the loop moves on.
					switch (seqTag)
					{
					case Dicom.displayShutterSequence:
						this.mergeDisplayShutters(
							source, dest, seqTag);
						
						continue;
					case Dicom.spatialTransformationSequence:
						SoftcopyPresentation.Provider.mergeSpatialTrafos(
							source, dest, seqTag);
						
						continue;
					}

					switch (seqTag)
					{
					case Dicom.overlayPlaneSequence:
						this.mergeOverlayPlanes(source, dest);
						
						continue;
					case Dicom.modalityGlTrafoSequence:
						SoftcopyPresentation.Provider.mergeModalityGlTrafos(
							source, dest, seqTag);
						
						continue;
					case Dicom.presentationLutSequence:
						SoftcopyPresentation.Provider.mergePresentationLUT(
							source, dest);
						
						continue;
					}

					// Annotations are flattened and referenced to the pseudo image for 3D images,
					// or to the image and frame otherwise.
					if (seqTag == Dicom.graphicAnnotationSequence)
					{
						if (image3d)
						{
							SoftcopyPresentation.Provider.mergeGraphicAnnotations(
								source, dest, instanceNumber, seqTag);
						}
						else
						{
							SoftcopyPresentation.Provider.mergeGraphicAnnotations(
								source, dest, classUid, instanceUid, 
								frameNumber, seqTag);

						}
						
						continue;
					}

					if (source.contains(seqTag))
					{
						// Other sequences are copied so the references added below do not change
						// the source.
						SequenceAttribute sequenceAttribute =
							(SequenceAttribute)source.get(seqTag).
							copy();

						if (seqTag != Dicom.graphicLayerSequence)
						{
							for (int j = 0; j < sequenceAttribute.size(); j++)
							{
								if (image3d)
								{
									SoftcopyPresentation.Provider.
										referencePseudoImage(
										sequenceAttribute.get(j), 
										instanceNumber);
								}
								else
								{
									SoftcopyPresentation.Provider.
										referenceImage(
										sequenceAttribute.get(j), 
										classUid, instanceUid, 
										frameNumber);
								}
							}
						}
						
						// The copied sequence replaces any destination sequence with the same tag.
						dest.set(sequenceAttribute);
					}
				}
			}

			/// <summary>
			/// Splits each state into one state per referenced image or pseudo image, reusing a
			/// state already produced for the same reference.
			/// </summary>
			public virtual java.util.List split(java.util.List refstates)
			{
				java.util.List result;
				if (refstates == null)
				{
					result = null;
				}
				else
				{
					java.util.ArrayList arrayList = new java.util.ArrayList();

					// An empty list throws here because its first element is read.
					if (SoftcopyPresentation.Provider.infoset == null)
					{
						SoftcopyPresentation.Provider.infoset = 
							((DataNode)refstates.get(0)).
							infospace().getInfosetByPrefix("dicom");
					}

					java.util.Iterator iterator = refstates.iterator();
					while (iterator.hasNext())
					{
						DataNode refState = 
							(DataNode)iterator.next();

						if (refState == null)
						{
						}
						else
						{
							// A state can reference both pseudo series and series, and then yields
							// states of both kinds.
							if (refState.contains(Dicom.referencedPseudoSeriesSequence))
							{
								// The states produced so far are passed in, so a state for the
								// same reference is reused instead of created again.
								java.util.List new3DStates = 
									this.getNew3DStates(refState, arrayList);

								arrayList.addAll(new3DStates);
							}

							if (refState.contains(Dicom.referencedSeriesSequence))
							{
								java.util.List new2DStates = 
									this.getNew2DStates(refState, arrayList);

								arrayList.addAll(new2DStates);
							}
						}
					}

					// After all states are built, graphic types are translated back and children
					// are nested again, as derive does.
					for (int i = 0; i < arrayList.size(); i++)
					{
						DataNode state = (DataNode)
							arrayList.get(i);

						if (state.contains(Dicom.graphicAnnotationSequence))
						{
							SequenceAttribute sequenceAttribute = 
								(SequenceAttribute)state.get(Dicom.graphicAnnotationSequence);
							
							for (int j = 0; j < sequenceAttribute.size(); j++)
							{
								SoftcopyPresentation.Provider.translateGraphicTypes(
									sequenceAttribute.get(j));
							}

							for (int j = 0; j < sequenceAttribute.size(); j++)
							{
								SoftcopyPresentation.Provider.collectGAChildren(
									sequenceAttribute, sequenceAttribute.get(j));
							}
							// Walking backwards lets the slots left null by collectGAChildren be
							// removed without skipping any.
							for (int j = sequenceAttribute.size() - 1; 
								j >= 0; j--)
							{
								if (sequenceAttribute.get(j) == null)
								{
                                    sequenceAttribute.remove(j);
								}
							}
						}
					}

					result = arrayList;
				}

				return result;
			}

			public virtual DataNode getState3D(java.util.List states, 
				DataSet pseudoImageRef, string seriesUID)
			{
				for (int i = 0; i < states.size(); i++)
				{
					DataNode state = (DataNode)states.get(i);
					SequenceAttribute pseudoSeriesSequence = (SequenceAttribute)state.get(Dicom.referencedPseudoSeriesSequence);
					if (pseudoSeriesSequence == null)
					{
						continue;
					}

					for (int j = 0; j < pseudoSeriesSequence.size(); j++)
					{
						DataSet dataSet = pseudoSeriesSequence.get(j);
						// Only series items with pseudo references and a case-insensitively equal
						// series UID are searched.
						if (!dataSet.contains(Dicom.referencedPseudoImageSequence) || 
							!StringImpl.equalsIgnoreCase(
							dataSet.getStringAt(Dicom.seriesInstanceUid, 0, ""), seriesUID))
						{
						}
						else
						{
							SequenceAttribute pseudoImageRefs = 
								(SequenceAttribute)
								dataSet.get(Dicom.referencedPseudoImageSequence);

							for (int k = 0; k < pseudoImageRefs.size(); k++)
							{
								DataSet candidate = pseudoImageRefs.get(k);
								// The pseudo reference must match in full content, including any
								// render attribute.
								if (this.isEqual(candidate, pseudoImageRef))
								{
									return state;
								}
							}
						}
					}
				}

				return null;
			}

			private DataNode getState2D(java.util.List states, string sopClassUid, 
				string sopInstanceUid)
			{
				for (int i = 0; i < states.size(); i++)
				{
					DataNode state = (DataNode)states.get(i);
					
					// Looks for the image reference that getNew2DStates places at the top level of
					// each state it creates.
					SequenceAttribute sequenceAttribute = 
						(SequenceAttribute)state.get(Dicom.referencedImageSequence);
					
					if (sequenceAttribute == null)
					{
					}
					else
					{
						for (int j = 0; j < sequenceAttribute.size(); j++)
						{
							DataSet dataSet = sequenceAttribute.get(j);
							string classUid = 
								dataSet.getStringAt(Dicom.referencedSopClassUid, 0, "");
							
							// Class and instance UIDs are compared case-insensitively; frames are
							// not compared, so all frames of one image share a state.
							if (!StringImpl.equalsIgnoreCase(
								classUid, sopClassUid))
							{
							}
							else
							{
								string instanceUid = 
									dataSet.getStringAt(Dicom.referencedSopInstanceUid, 0, "");
								
								if (!StringImpl.equalsIgnoreCase(
									instanceUid, sopInstanceUid))
								{
								}
								else
								{
									return state;
								}
							}
						}
					}
				}

				return null;
			}

			private java.util.List getNew3DStates(DataNode state, 
				java.util.List states)
			{
				java.util.ArrayList arrayList =
					new java.util.ArrayList();

				SequenceAttribute sequenceAttribute = (SequenceAttribute)
					state.get(Dicom.referencedPseudoSeriesSequence);

				// The caller checked that the pseudo series sequence is present.
				for (int i = 0; i < sequenceAttribute.size(); 
					i++)
				{
					DataSet dataSet = sequenceAttribute.get(i);
					if (!dataSet.contains(Dicom.referencedPseudoImageSequence))
					{
						continue;
					}

					SequenceAttribute pseudoImageRefs = 
						(SequenceAttribute)
						dataSet.get(Dicom.referencedPseudoImageSequence);

					for (int j = 0; j < pseudoImageRefs.size(); 
						j++)
					{
						DataSet pseudoImageRef = pseudoImageRefs.get(j);
						// A missing instance number reads as -1.
						int instanceNumber = pseudoImageRef.getIntAt(
							Dicom.instanceNumber, 0, -1);
						
						string seriesUid = 
							dataSet.getStringAt(Dicom.seriesInstanceUid, 0, "");
						
						// Searches only the states passed in, which come from earlier source
						// states.
						DataNode newState = 
							this.getState3D(states, pseudoImageRef, seriesUid);
						
						if (newState == null)
						{
							// New states are created through ContextBroker's infospace rather than
							// the cached infoset.
							newState = (DataNode)ContextBroker.infospace().
								createDataSet(
								Dicom.PresentationState);

							DataSet seriesReference = 
								ContextBroker.infospace().createDataSet(
								Dicom.PseudoImagesPerSeriesReference);

							seriesReference.setAt(
								Dicom.seriesInstanceUid, 0, seriesUid);

							// The source's pseudo reference item itself is stored in the new
							// state.
							seriesReference.add(
								Dicom.referencedPseudoImageSequence, pseudoImageRef);

							newState.add(
								Dicom.referencedPseudoSeriesSequence, seriesReference);

							arrayList.add(newState);
						}

						// Modules, sequences and private attributes are copied into new and reused
						// states alike, so a reused state gathers content from every source state
						// that references it.
						this.copyModules(
							state, newState);

						this.copySequences(
							state, newState, instanceNumber);

						this.copyPrivateAttributes(
							state, newState);
					}
				}

				return arrayList;
			}

			private java.util.List getNew2DStates(DataNode state, 
				java.util.List states)
			{
				java.util.ArrayList arrayList =
					new java.util.ArrayList();
				
				SequenceAttribute sequenceAttribute = (SequenceAttribute)
					state.get(Dicom.referencedSeriesSequence);
				
				for (int i = 0; i < sequenceAttribute.size(); 
					i++)
				{
					DataSet dataSet = sequenceAttribute.get(i);
					// Series items without an image list yield no states.
					if (!dataSet.contains(Dicom.referencedImageSequence))
					{
					}
					else
					{
						SequenceAttribute imageRefs = (SequenceAttribute)
							dataSet.get(Dicom.referencedImageSequence);
					
						for (int j = 0; j < imageRefs.size(); 
							++j)
						{
							DataSet imageRef = imageRefs.get(j);
							string classUid = 
								imageRef.getStringAt(Dicom.referencedSopClassUid, 0, "");
							
							string instanceUid = 
								imageRef.getStringAt(Dicom.referencedSopInstanceUid, 0, "");
							
							// Only the first listed frame is read; -1 when the reference lists
							// none.
							int frameNumber = imageRef.getIntAt(
								Dicom.referencedFrameNumber, 0, -1);
							
							DataNode newState = 
								this.getState2D(
								states, classUid, instanceUid);
							
							if (newState == null)
							{
								newState = 
									(DataNode)
									ContextBroker.infospace().
									createDataSet(Dicom.PresentationState);

                                // The image reference sits directly on the state, not under a
                                // series item, which is the form getState2D searches.
                                newState.
									add(Dicom.referencedImageSequence, imageRef);
								
								arrayList.add(newState);
							}

							this.copyModules(
								state, newState);
							
							// A pixel representation of 0 leaves LUT descriptors unchanged.
							this.copySequences(
								state, newState, instanceUid, 
								frameNumber, 0, -1);
							this.copyPrivateAttributes(
								state, newState);
						}
					}
				}

				return arrayList;
			}

			/// <summary>
			/// Remembers which modules were generated, so they can be rebuilt when the image
			/// becomes complete; the state is held weakly and is skipped once collected.
			/// </summary>
			public class RefinementNotice
			{
				/// <summary>
				/// A weak reference lets the state be collected while a notice is still queued.
				/// </summary>
				private java.lang.@ref.WeakReference stateRef;

				/// <summary>
				/// Mirrors the flag derive passed to ensureNormalizedContent, so the rebuild makes
				/// the same choice.
				/// </summary>
				public bool isReferenced;

				/// <summary>
				/// Set when ensureNormalizedContent generated the displayed area item.
				/// </summary>
				public bool displayedArea;

				/// <summary>
				/// Set when ensureNormalizedContent generated the spatial transform item.
				/// </summary>
				public bool spatialTrafo;

				/// <summary>
				/// Set when ensureNormalizedContent generated the modality transform item.
				/// </summary>
				public bool modalityGL;

				/// <summary>
				/// Set when ensureNormalizedContent generated the VOI transform item.
				/// </summary>
				public bool softcopyVOIGL;

				private SoftcopyPresentation.Provider provider;

				public RefinementNotice(SoftcopyPresentation.Provider provider, 
					DataNode state)
				{
					this.provider = provider;
					
					this.stateRef = new java.lang.@ref.WeakReference(state);
				}

				/// <summary>
				/// Removes only the generated modules and rebuilds them inside one update batch.
				/// </summary>
				public virtual void update(DataNode image)
				{
					// A state already collected leaves nothing to rebuild.
					DataNode state = (DataNode)
						this.stateRef.get();

					if (state != null)
					{
                        // Removal and rebuild happen inside one update batch, and endUpdate runs
                        // even if the rebuild throws.
                        state.beginUpdate();
						try
						{
							if (this.modalityGL)
							{
                                // Only modules this notice records as generated are removed;
                                // copied ones stay.
                                state.remove(Dicom.modalityGlTrafoSequence);
							}
							
							if (this.softcopyVOIGL)
							{
                                state.remove(Dicom.softcopyVoiLutSequence);
							}
							
							if (this.displayedArea)
							{
                                state.remove(Dicom.displayedAreaSelectionSequence);
							}
							
							if (this.spatialTrafo)
							{
                                state.remove(Dicom.spatialTransformationSequence);
							}
							
							// A null notice keeps the rebuild from being recorded again, and
							// isReferenced repeats the original choice between image values and
							// defaults.
							this.provider.ensureNormalizedContent(
								state, image, this.isReferenced, null);
						}
						finally
						{
                            state.endUpdate();
						}
					}
				}
			}

			public partial class ContentRefiner : StateChangeListener
			{
				/// <summary>
				/// The image, never a frame, since node is resolved in the constructor.
				/// </summary>
				private DataNode image;

				/// <summary>
				/// Pending notices, run in reverse order of arrival by occurred.
				/// </summary>
				private java.util.ArrayList states;

				/// <summary>
				/// One context object shared by all refiners, used as the key under which each
				/// image stores its refiner.
				/// </summary>
				private static readonly Context refinerContext = new RefinerContext();

				public static SoftcopyPresentation.Provider.ContentRefiner 
					instance(DataNode node)
				{
					// A frame is resolved to its image, so refiners are found on the image only.
					DataNode imageNode = 
						SoftcopyPresentation.Provider.image(node);

					SoftcopyPresentation.Provider.ContentRefiner result;
					if (!imageNode.contains(SoftcopyPresentation.Provider.
						ContentRefiner.refinerContext))
					{
						result = null;
					}
					else
					{
						// Uses the same context and numeric key as the constructor.
						result = (SoftcopyPresentation.Provider.ContentRefiner)
							imageNode.getAspect(
							SoftcopyPresentation.Provider.ContentRefiner.refinerContext, 1074221059);
					}

					return result;
				}

				public static Context context()
				{
					Context result = SoftcopyPresentation.Provider.
						ContentRefiner.refinerContext;

					return result;
				}

				public ContentRefiner(DataNode node)
				{
					// Capacity 1, since an image usually has one pending state.
					this.states = new java.util.ArrayList(1);
					this.image = SoftcopyPresentation.Provider.image(node);

                    // Storing the refiner on the image is what instance relies on to find it
                    // later.
                    image.setAspect(
						SoftcopyPresentation.Provider.ContentRefiner.refinerContext, 
						1074221059, this);

                    // Listening to the image lets occurred run on each of its state changes.
                    image.addListener(this);
				}

				public virtual void dispose()
				{
					// Pending notices are dropped, the listener is removed and the image's refiner
					// entry is deleted, so instance returns null afterwards.
					this.states.clear();
                    image.removeListener(this);
                    image.remove(SoftcopyPresentation.Provider.
						ContentRefiner.refinerContext);
				}

				public virtual SoftcopyPresentation.Provider.RefinementNotice append(
					SoftcopyPresentation.Provider.RefinementNotice notice)
				{
					// The notice is kept until the image is marked loaded.
					this.states.add(notice);
					
					SoftcopyPresentation.Provider.RefinementNotice result = 
						notice;

					return result;
				}

				/// <summary>
				/// Once the image is marked loaded, all pending notices run, last first, and the
				/// refiner detaches itself.
				/// </summary>
				public virtual void occurred(object sender, StateChangeEvent e)
				{
					// Every change event tests the file stamp, and nothing happens while it is 0.
					if (image.getIntAt(Dicom.referencedFileStamp, 0, 0) != 0)
					{
						while (!this.states.isEmpty())
						{
							SoftcopyPresentation.Provider.RefinementNotice refinementNotice = 
								(SoftcopyPresentation.Provider.RefinementNotice)
								this.states.remove(this.states.size() - 1);
							
							refinementNotice.update(this.image);
						}

						// The refiner detaches after all notices have run, so later changes to the
						// image trigger nothing.
						this.dispose();
					}
				}

				/// <summary>
				/// Marker type whose single shared instance identifies the refiner's entry on an
				/// image.
				/// </summary>
				public class RefinerContext : Context
				{
					public RefinerContext()
					{
					}
				}
			}		
		}
	}
}
