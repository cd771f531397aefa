/*
 * Annotation whose root geometry and text are taken from a presentation-state view instead of
 * being held by itself. attach stores a proxy, looks up both roots through it and, when asked,
 * loads or connects each child to them. detach undoes this, hiding or disconnecting children only
 * when clear is set, and always nulls all three fields. geom() and text() return those fields, so
 * they give null until attach has run.
 */
using System;

using lornevia.data.model;
using lornevia.core;
using lornevia.toolkit.imaging;
using lornevia.util;


namespace lornevia.imaging
{
	public class OrphanGraphicAnnotation : GraphicAnnotation, OrphanAnnotationAspect
	{
		public OrphanGraphicAnnotation(DataSet host, ContextAspectFactory factory) : base(host, factory)
		{
		}
		
		public override void  init()
		{
			// Registers whatever geom() and text() return right now, which is null if attach has
			// not run.
			DataSet.ContextAspects aspects = this.host().aspects(this.factory());
			aspects.set(selfGeometry(), geom());
			aspects.set(selfText(), text());
		}
		
		/// <summary> overridden because OrphanGraphicAnnotation does not support children directly under
		/// graphicObjectSequence and textObjectSequence anymore.
		/// Use graphicAnnotationSequence instead.
		/// </summary>
		public override void  updateChildren()
		{
			// If the host has either of these two tags, an error is logged and the base update is
			// skipped entirely.
			if (this.host().contains(7340041) || this.host().contains(7340040))
			{
				Logger.getLogger("lornevia.imaging").error(this.host().localName() + " does no longer support direct children under graphicObjectSequence and textObjectSequence tags. Use graphicAnnotationSequence instead.");
			}
			else
			{
				base.updateChildren();
			}
		}
		
		public override Geometry geom()
		{
			return rootGeometry;
		}

		override public Text text()
		{
			return rootText;
		}

		public virtual void  attach(PresentationStateView psv,lornevia.toolkit.Proxy cookie, bool update)
		{
			// A null view or proxy returns early and leaves the earlier fields as they were.
			if (psv == null || cookie == null)
				return ;
			this.cookie = cookie;
			// Both casts throw if the view holds some other type under these keys.
			rootGeometry = (Geometry) psv.get(cookie, (System.Int32) (1074598153));
			rootText = (Text) psv.get(cookie, (System.Int32) (1074598154));
			
			// With update false, only the proxy and roots are stored.
			if (!update)
				return ;
			ImagingAspect[] children = getChildren();
			// With no children yet, updateChildren is asked to build them instead.
			if (children.Length == 0)
			{
				updateChildren();
				return ;
			}
			for (int i = 0; i < children.Length; i++)
			{
				// Each child is handled by the first type that matches, so one that is both kinds
				// is only loaded; children of neither kind are ignored.
				if (((System.Object) children[i] is AnnotationAspect))
				{
					((AnnotationAspect)(System.Object) children[i]).load(this);
					continue;
				}
				if (((System.Object) children[i] is GraphicAnnotation))
				{
					((GraphicAnnotation)(System.Object) children[i]).connectRoot(rootGeometry, true);
					((GraphicAnnotation)(System.Object) children[i]).connectRoot(rootText, true);
					continue;
				}
			}
		}

		public virtual void  detach(bool clear)
		{
			if (clear)
			{
				ImagingAspect[] children = getChildren();
				if (children.Length > 0)
				{
					for (int i = 0; i < children.Length; i++)
					{
						if (((System.Object) children[i] is AnnotationAspect))
						{
							((AnnotationAspect)(System.Object) children[i]).hide(this);
							continue;
						}
						if (((System.Object) children[i] is GraphicAnnotation))
						{
							((GraphicAnnotation)(System.Object) children[i]).connectRoot(rootGeometry, false);
							((GraphicAnnotation)(System.Object) children[i]).connectRoot(rootText, false);
							continue;
						}
					}
				}
			}
			// These are reset even when clear is false, so children stay connected to the roots
			// that were dropped.
			cookie = null;
			rootGeometry = null;
			rootText = null;
		}

		[com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.toolkit.imaging.Geometry rootGeometry;
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.toolkit.imaging.Text rootText;
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.toolkit.Proxy cookie;
	}
}
