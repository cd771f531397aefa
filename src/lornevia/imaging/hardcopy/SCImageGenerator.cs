/*
 * Builds new image nodes from presentation protocols and adds them to a data cluster
 * asynchronously. submit checks its inputs and starts a Job, which creates one Submission per
 * protocol and image-attribute pair. Each Submission runs a PresentationEngine on its protocol,
 * builds an image node from its attributes via createSCImage, waits for the engine's canvas to
 * confirm, then hands the resulting raster to the bound SecondaryCapture aspect. When that
 * finishes, the host node is added under the parent, the engine's component data is cleared and a
 * completion time is stored, which Job.state uses to pick the latest image.
 */
using System;
using System.Collections;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.protocol;
using static lornevia.toolkit.imaging.Topology;
using lornevia.util;

namespace lornevia.imaging.hardcopy
{
	
	public class SCImageGenerator
	{
        
		public SCImageGenerator(ImagingContext factory)
		{
			this.factory = factory;
		}

		/// <summary>
		/// Delegates to the static overload with the context given to the constructor.
		/// </summary>
		public virtual AsyncResult submit(DataNode parent, DataCluster cluster, DataSet[] protocols, DataSet[] imageAttributes)
		{
			return submit(factory, parent, cluster, protocols, imageAttributes);
		}

		public static AsyncResult submit(ImagingContext factory, DataNode parent, DataCluster cluster, DataSet[] protocols, DataSet[] imageAttributes)
		{
			// Invalid input is logged and yields null rather than an exception, so callers must
			// check the result before listening on it.
			AsyncResult ar;
			if ((parent == null) || (cluster == null))
			{
				logger.error("protocols and imageAttributes must not be null.");
				ar = null;
			}
			else if ((protocols == null) || (imageAttributes == null))
			{
				logger.error("protocols and imageAttributes must not be null.");
				ar = null;
			}
			else if (protocols.Length != imageAttributes.Length)
			{
				logger.error("protocols and imageAttributes must be of equal length.");
				ar = null;
			}
			else
			{
				ar = new SCImageGenerator.Job(factory, parent, cluster, protocols, imageAttributes);
			}
			return ar;
		}

		/// <summary>
		/// Walks the engine's model with the shared ManagerSeeker, passing the engine and name as
		/// the relay array; a null name accepts any matching composite.
		/// </summary>
		private static VirtualManager manager(Actor engine, string name)
		{
			DataSet model = engine.getModel();
			return (VirtualManager) model.traverse(mgrseeker, new object[]{engine, name});
		}

		/// <summary>
		/// Keeps only the entries of the protocol's description attribute whose name is the
		/// presentation component name.
		/// </summary>
		private static ArrayList getPresentationComponents(DataSet protocol)
		{
			ArrayList list = new ArrayList();
			DataAttribute components = protocol.get(PresentationEngine.Model.description);
			for (int i = 0; i < components.size(); i++)
			{
				DataSet component = (DataSet) components.getAt(i);
				String name = component.name();
				if (name.Equals(PresentationEngine.Model.Component.Name))
				{
					list.Add(component);
				}
			}
			return list;
		}

		private static void releaseData(PresentationEngine engine)
		{
			// Reads the engine's current model, so this must run before the model is set to null.
			ArrayList components = getPresentationComponents(engine.getModel());
			for (int i = 0; i < components.Count; i++)
			{
				DataSet component = (DataSet) components[i];
				// Components are looked up by their name attribute, with an empty string when it
				// is missing; only controls that are DataClusters are cleared.
				object control = engine.getComponentControl(component.getStringAt(PresentationEngine.Model.Component.name, 0, ""));
				if (control is DataCluster)
				{
					DataCluster cluster = (DataCluster) control;
					cluster.clear();
				}
			}
		}

		public static DataNode createSCImage(DataSet imageModel)
		{
			// validateImageModel changes the caller's imageModel in place before its attributes
			// are copied.
			DataNode scimage = (DataNode) ContextBroker.infospace().createDataSet(Dicom.Image);
			lornevia.data.model.Infoset common = scimage.infoset();
			validateImageModel(imageModel);
			// Only attributes that the new node's infoset defines are copied; the rest of
			// imageModel is dropped.
			for (int i = imageModel.size() - 1; i >= 0; --i)
			{
				DataAttribute attribute = imageModel.getAt(i);
				AttributeDefinition atd = attribute.definition();
				if (common.getAttributeDefinition(atd.getName()) != null)
				{
					scimage.set((DataAttribute) attribute.copy());
				}
			}
			// Set after the copy loop, so a fresh generated UID always replaces any value of
			// 524312 taken from the model.
			String UID = uids.getNextUID();
			scimage.set(524312, UID);
			return scimage;
		}

		public static void validateImageModel(DataSet imageModel)
		{
			// The two attributes are made consistent: one missing copies the other, and both
			// missing become 512 and 512.
			if (!imageModel.includes(2621456))
			{
				if (imageModel.includes(2621457))
				{
					imageModel.setAt(2621456, 0, imageModel.getIntAt(2621457, 0));
				}
				else
				{
					imageModel.add(2621456, 512);
					imageModel.add(2621457, 512);
				}
			}
			else if (!imageModel.includes(2621457))
			{
				imageModel.add(2621457, imageModel.getIntAt(2621456, 0));
			}
            
			String SOPclass = "1.2.840.10008.5.1.4.1.1.7";
			String scType = "RGB";
			if (imageModel.includes(2621444))
			{
				scType = imageModel.getStringAt(2621444, 0);
			}
			// Classes .7.2 and .7.3 force monochrome and .7.4 forces RGB; any other class is
			// replaced by .7, which keeps the type read from 2621444 or the RGB default.
			if (imageModel.contains(524310))
			{
				SOPclass = imageModel.getStringAt(524310, 0);
				if (SOPclass.ToUpper().Equals("1.2.840.10008.5.1.4.1.1.7.2") || SOPclass.ToUpper().Equals("1.2.840.10008.5.1.4.1.1.7.3"))
				{
					scType = "MONOCHROME2";
				}
				else if (SOPclass.ToUpper().Equals("1.2.840.10008.5.1.4.1.1.7.4"))
				{
					scType = "RGB";
				}
				else if (!SOPclass.ToUpper().Equals("1.2.840.10008.5.1.4.1.1.7"))
				{
					SOPclass = ("1.2.840.10008.5.1.4.1.1.7");
					imageModel.setAt(524310, 0, SOPclass);
				}
			}
			else
			{
				imageModel.add(524310, SOPclass);
			}
			if (scType.ToUpper().Equals("MONOCHROME2"))
			{
				int nbits = 0;
				int sbits = 0;
				imageModel.setAt(2621444, 0, "MONOCHROME2");
				imageModel.setAt(2621442, 0, 1);
				imageModel.setAt(2621699, 0, 0);
				if (SOPclass.ToUpper().Equals("1.2.840.10008.5.1.4.1.1.7.2"))
				{
					nbits = 8; // 8-bit monochrome
					sbits = 8;
				}
				else
				{
					// For example, with 2621696 = 10 and no 2621697, sbits starts at 0 and becomes
					// 10, then the 9 to 11 range maps to 16 and 12, so 2621698 is set to 11.
					if (imageModel.includes(2621697))
					{
						sbits = imageModel.getIntAt(2621697, 0);
					}
					if (SOPclass.ToUpper().Equals("1.2.840.10008.5.1.4.1.1.7.3"))
					{
						nbits = 16; // 16-bit monochrome
						switch (sbits)
						{
							case 16: 
								break;

							case 12: 
								break;

							default: 
								sbits = 16;
								break;
						}
					}
					else
					{
						if (imageModel.includes(2621696))
						{
							nbits = imageModel.getIntAt(2621696, 0);
							if (sbits == 0 || sbits > nbits)
							{
								sbits = nbits;
							}
						}
						else
						{
							nbits = sbits;
						}
						// Stored bit counts end up as 8/8, 16/12 or 16/16; with 2621696 = 14 and
						// 2621697 = 14 the default case raises sbits to 16.
						if (nbits <= 8)
						{
							nbits = 8;
							sbits = 8;
						}
						else if (nbits < 12)
						{
							nbits = 16;
							sbits = 12;
						}
						else
						{
							nbits = 16;
							switch (sbits)
							{
								case 16: 
									break;

								case 12: 
									break;

								default: 
									sbits = 16;
									break;
							}
						}
					}
				}
				imageModel.setAt(2621696, 0, nbits);
				imageModel.setAt(2621697, 0, sbits);
				// 2621698 is always one less than the final sbits value.
				imageModel.setAt(2621698, 0, sbits - 1);
			}
			else
			{
				// RGB
				imageModel.setAt(2621444, 0, "RGB");
				// Non-monochrome images get fixed values regardless of the model, following the
				// same pattern of 8 and 8 with 7 in 2621698.
				imageModel.setAt(2621442, 0, 3);
				imageModel.setAt(2621699, 0, 0);
				imageModel.setAt(2621696, 0, 8);
				imageModel.setAt(2621697, 0, 8);
				imageModel.setAt(2621698, 0, 7);
				imageModel.setAt(2621446, 0, 0);
			}
		}

		private class Job : AsyncResult
		{
			private readonly ImagingContext factory;
			private readonly DataNode parent;
			private readonly DataCluster cluster;
			private readonly AsyncResult inner;
			private static readonly bool delay;

			
			public Job(ImagingContext factory, DataNode parent, DataCluster cluster, DataSet[] protocols, DataSet[] prototypes)
			{
				this.cluster = cluster;
				this.factory = factory;
				this.parent = parent;
				AsyncResult[] submissions = new AsyncResult[protocols.Length];
				for (int i = 0; i < submissions.Length; i++)
				{
					// init is called right away so each submission registers its canvas listener
					// before the wrapped result is built.
					submissions[i] = new SCImageGenerator.Job.Submission(this, protocols[i], prototypes[i], i).init();
				}
				inner = AbstractAsyncResult.wrap(cluster, submissions);
			}


			public virtual System.Object identity()
			{
				return inner.identity();
			}


			public virtual bool isCompleted()
			{
				return inner.isCompleted();
			}


			public virtual void  notify(AsyncResult.Listener l)
			{
				inner.notify(l);
			}


			/// <summary>
			/// Picks the submission with the largest timestamp, which is 0 until it completes, and
			/// returns its aspect's host node.
			/// </summary>
			public virtual System.Object state()
			{
				java.util.List submissions = (java.util.List) inner.state();
				Submission latest = (Submission) submissions.get(0);
				for (int i = 1; i < submissions.size(); i++)
				{
					Submission candidate = (Submission) submissions.get(i);
					if (candidate.timestamp() > latest.timestamp())
					{
						latest = candidate;
					}
				}
				return latest.aspect.host();
			}

			private class Submission : AbstractAsyncResult
			{
				private readonly PresentationEngine engine;
				public readonly SecondaryCapture aspect;
				private AsyncResult inner;
				private long _timestamp;
				public AsyncResult idler;
				private readonly AsyncResult.Listener completer;
				private Job job;


				/// <summary>
				/// Creates its own engine per submission on the protocol and binds the new image to
				/// a SecondaryCapture aspect.
				/// </summary>
				public Submission(Job enclosingInstance, DataSet protocol, DataSet prototype, int instance)
				{
					job = enclosingInstance;
					completer = new CompletionListener(this);
					engine = new PresentationEngine(enclosingInstance.factory);
					engine.setFastDispose(true);
					engine.setModel(protocol);
					DataSet image = createSCImage(prototype);
					// The zero-based pair index is written only when the prototype lacks 2097171,
					// so the first image gets 0.
					if (!image.includes(2097171))
					{
						image.setAt(2097171, 0, instance);
						// Instance Number
					}
					this.aspect = (SecondaryCapture) enclosingInstance.factory.bind(image, "SecondaryCapture");
				}

				public virtual AsyncResult init()
				{
					// Looks up the first matching window manager for this engine and waits on its
					// canvas confirmation with 30000 as the argument.
					idler = manager(engine, null).canvas().confirm(30000);
					idler.notify(new CanvasConfirmListener(this));
					return this;
				}


				/// <summary>
				/// inner stays unset until the canvas listener runs, so identity and state depend
				/// on that callback having fired.
				/// </summary>
				public override System.Object identity()
				{
					return inner.identity();
				}


				public override System.Object state()
				{
					return inner.state();
				}
				
				
				public long timestamp()
				{
					return _timestamp;
				}


				private class CompletionListener : AsyncResult.Listener
				{
					public virtual void  completed(AsyncResult result)
					{
						// The host node is added to the cluster under the parent before the engine
						// data is released and the model cleared.
						enclosingInstance.job.cluster.add((DataNode) enclosingInstance.aspect.host(), enclosingInstance.job.parent);
						SCImageGenerator.releaseData(enclosingInstance.engine);
						enclosingInstance.engine.setModel(null);
						// Stamped just before completing, which lets Job.state find the most
						// recently finished image.
						enclosingInstance._timestamp = java.lang.System.currentTimeMillis();
						enclosingInstance.complete();
					}
					public CompletionListener(Submission enclosingInstance)
					{
						this.enclosingInstance = enclosingInstance;
					}
					
					private Submission enclosingInstance;
				}


				private class CanvasConfirmListener : AsyncResult.Listener
				{
					public virtual void  completed(AsyncResult result)
					{
						// A failure state is only logged; the identity is still cast to
						// RasterExporter and used as the source.
						if (result.state() is java.lang.Exception)
						{
							logger.warn(result.state());
						}
						enclosingInstance.inner = enclosingInstance.aspect.setSource((RasterExporter) result.identity());
						enclosingInstance.inner.notify(enclosingInstance.completer);
					}
					public CanvasConfirmListener(Submission enclosingInstance)
					{
						this.enclosingInstance = enclosingInstance;
					}
					
					private Submission enclosingInstance;
				}
			}
		}

		/// <summary>This class is an anonymous DataEntity.TraverseHandler that is embedded in the class SCImageGenerator</summary>
		public class ManagerSeeker:DataEntity.TraverseHandler
		{
			public virtual object handle(DataEntity candidate, object relay, java.util.List path)
			{
				// The relay must be the array built in manager, with a Context first and the
				// optional name second.
				Context context = (Context) ((object[]) relay)[0];
				String name = (String) ((object[]) relay)[1];
				if (candidate.name().Equals(PresentationEngine.Model.Composite.Name))
				{
					DataSet cset = (DataSet) candidate;
					// A composite matches when it holds the context and either no name was given
					// or its name attribute equals it.
					if (cset.contains(context) && (name == null || name.Equals(cset.getStringAt(PresentationEngine.Model.Composite.name, 0, ""))))
					{
						return cset.aspects(context).get(PresentationEngine.Model.Context.windowManagerInstance);
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Shared by every lookup; it keeps no state between calls.
		/// </summary>
		private static readonly DataEntity.TraverseHandler mgrseeker = new ManagerSeeker();
		private ImagingContext factory;
		private static readonly UIDGenerator uids = new DicomUIDGenerator();
		private static readonly Logger logger = Logger.getLogger(typeof(SCImageGenerator));
	}
}
