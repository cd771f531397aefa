/*
 * Extends graphic annotation with undo, redo and an inside or outside toggle for extrusion cuts on
 * a volume. `complete` merges the model with a shared template and reads the colour and the
 * "#inside" property value that `action` later flips. `undo` moves the newest operand of the
 * image's ExtrusionClip onto `redoList`, and `redo` pops it back. `action` first lets the base
 * annotation handle the event. It then runs the undo, redo or "inout" steps only on "#start".
 */
using System;
using lornevia.application.core.utilities;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.util;
using java.awt.geom;

namespace lornevia.application.imaging.interactors
{
	public partial class Scalpel : GraphicAnnotation
	{
		private StringAttribute inside;
        /// <summary>
        /// Used as a stack: the last entry added is the first one restored.
        /// </summary>
        private java.util.ArrayList redoList = new java.util.ArrayList();

		private static lornevia.application.core.interfaces.Logger logger=null;

		/// <summary>
		/// A one-slot array that serves both as the lazily built template and as the lock guarding
		/// its construction.
		/// </summary>
		private static readonly DataSet[] _template = new DataSet[1];
		private DataSet extrusionParent;
		private DataSet extrusionClip;

        public Scalpel() {
            logger = Log.getLogger(this); // logger must be attained after callers of this constructor are completed
        }
		private static DataSet template()
		{
			lock(_template)
			{
				// Built once per process. The "currentShape" attribute definition is added to the
				// "interactor" infoset first if it is absent, before the template is loaded.
				if (_template[0] == null)
				{
					lornevia.data.model.Infoset set = ContextBroker.infospace().getInfosetByPrefix("interactor");
					if (set!=null)
					{
						AttributeDefinition def=null;
						def=set.getAttributeDefinition("currentShape");
						if (def==null) {
							def=set.addAttributeDefinition("currentShape",
								curShapeTag, 
								256,1,1);
							set.reconfigure();
							ContextBroker.infospace ().createDataAttribute(def, 
								256);


						}				
					}
					_template[0]=LocaleResourceManager.getTemplate(
						java.lang.Class.FromType(typeof(Scalpel)),

						"scalpel.model",
						"scalpel.graft",
						"resources/Scalpel.xml"				
						);
				}
			}
			return _template[0];
		}

		[JavaFlags(4)]
		public override DataSet complete(DataSet model)
		{
			model.complete(template());
			
			DataSet style = model.getDataSetAt(1074221985, 0);
			
			// Falls back to 0xffff00 when the style carries no value.
			colour = style.getIntAt(536940629, 0, 0xffff00);

			// Takes the first match, so the model must hold a "#inside" property; `action` uses
			// this attribute for "inout".
			inside=(StringAttribute) model.select(".//config:Property[config:name='#inside']/config:value")[0];

			return model;
		}

		/// <summary>
		/// The extrusion clip of the volume shown in the current image.
		/// </summary>
		private DataSet currentClip()
		{
			if (image() != null)
			{
				DataEntity[] clips = image().select(".//volume:ExtrusionClip");
				// When there is no image, the clip found last time is returned.
				extrusionClip = clips.Length > 0 ? (DataSet) clips[0] : null;
			}
			return extrusionClip;
		}

		/// <summary>
		/// Takes the newest extrusion off the clip, keeping it for redo.
		/// </summary>
		private void undo()
		{
			DataSet clip = currentClip();
			int operands = lornevia.imaging.volume.Renderer3D.Render.ExtrusionClip.operands;
			if (clip == null || clip.sizeOf(operands) <= 0)
			{
				return;
			}
			// With 3 operands, index 2 is copied to `redoList` before it is removed from the clip.
			int last = clip.sizeOf(operands) - 1;
			redoList.add(clip.getDataSetAt(operands, last));
			clip.remove(operands, last);
		}

		/// <summary>
		/// Puts the extrusion taken off last back on the clip.
		/// </summary>
		private void redo()
		{
			DataSet clip = currentClip();
			if (clip == null || redoList.size() == 0)
			{
				return;
			}
			clip.add(lornevia.imaging.volume.Renderer3D.Render.ExtrusionClip.operands, (DataSet) redoList.remove(redoList.size() - 1));
		}

		[JavaFlags(4)]
		override public String solicit(String[] candidates)
		{
			string candidate = null;
			// Only mouse events go through the base selection; other events, or a base refusal,
			// fall back to the first candidate.
			if (getEvent() is MouseEvent)
				candidate = base.solicit(candidates);

			if (candidate == null && candidates.Length > 0)
				candidate = candidates[0];
			return candidate;
		}
		[JavaFlags(4)]
		override public bool action(string strMode, string strPhase)
		{
			// Base handling runs for every mode and phase before the undo, redo and toggle modes
			// are checked.
			base.action(strMode, strPhase);

		    if (
                String.Equals(strPhase, "#start", StringComparison.CurrentCultureIgnoreCase)
                )
            {
                if (
                    String.Equals(strMode, "undo", StringComparison.CurrentCultureIgnoreCase)
                    )
                {
                    undo();
                }
                else if (
                    String.Equals(strMode, "redo", StringComparison.CurrentCultureIgnoreCase)
                    )
                {
                    redo();
                }
                else if (String.Equals(strMode, "inout", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Flips between "Y" and "N"; any value that is not true becomes "Y".
                    if (inside.isTrue())
                    {
                        inside.set("N");
                    }
                    else
                    {
                        inside.set("Y");
                    }
                }
            }
			return false;
		}
	}
}
