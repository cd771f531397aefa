/*
 * Keeps the graphic layer order, grayscale and RGB values of its host data set in sync with the
 * host's attributes. Each setting is keyed by its tag and starts at 0. A listener registered on
 * the host forwards every changed attribute tag to updateAttribute, which filters it and hands it
 * to setGraphicLayerSetting, where the stored value is computed. Children are refreshed when a
 * presentation state or graphic layer parent is added.
 */
using System;
using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.util;
namespace lornevia.imaging
{
	/// <summary> GraphicLayer class.
	/// </summary>
	public class GraphicLayer:ImagingAspect
	{
		/// <summary> Graphic layer attribute tags. </summary>
		private const int TAG_GRAPHIC_LAYER = 0x00700002;
		
		private const int TAG_GRAPHIC_LAYER_ORDER = 0x00700062;
		
		private const int TAG_GRAPHIC_LAYER_GRAYSCALE = 0x00700066;
		
		private const int TAG_GRAPHIC_LAYER_RGB = 0x00700067;
		
		private const int TAG_CANDIDATE = 0x20011065;
		
		private GraphicLayerSetting[] m_glset;
		
		private ResourceProvider m_rm;
		
		public static int[] m_tags;
		
		private StateChangeListener attributeListener;
		
		public GraphicLayer(DataSet host, ContextAspectFactory factory):base(host, factory)
		{
			attributeListener = new AttributeListener(this);
			// One setting per tracked tag, in a fixed order; a value of 0 means nothing has been
			// stored yet.
			m_glset = new GraphicLayerSetting[3];
			m_glset[0] = new GraphicLayerSetting(this, TAG_GRAPHIC_LAYER_ORDER, 0L);
			m_glset[1] = new GraphicLayerSetting(this, TAG_GRAPHIC_LAYER_GRAYSCALE, 0L);
			m_glset[2] = new GraphicLayerSetting(this, TAG_GRAPHIC_LAYER_RGB, 0L);
			m_rm = (ResourceProvider) ContextBroker.bindToObject("#ResourceManager");
			// Without this registration, attribute changes on the host would never reach the
			// settings.
			host.addListener(attributeListener);
		}
		
		private void  updateAttribute(DataSet source, int tag)
		{
			if (!host().contains(TAG_GRAPHIC_LAYER) || !source.contains(tag))
				return ;
			
			// Any tag other than the three tracked ones is ignored.
			switch (tag)
			{
				case TAG_GRAPHIC_LAYER_ORDER:
				case TAG_GRAPHIC_LAYER_GRAYSCALE:
				case TAG_GRAPHIC_LAYER_RGB:
					setGraphicLayerSetting(source, tag);
					break;
			}
		}
		
		public override void  parentAdded(ImagingAspect parent)
		{
			if (parent == null)
				return ;
			
			string name = parent.host().name();
			// Parent names are compared case-insensitively; any other parent leaves the children
			// untouched.
			if (string.Equals(name, Dicom.PresentationState, StringComparison.OrdinalIgnoreCase) || string.Equals(name, Dicom.GraphicLayer, StringComparison.OrdinalIgnoreCase))
			{
				updateChildren();
			}
		}
		
		public override void  parentRemoved(ImagingAspect parent)
		{
		}
		
		public virtual void  setGraphicLayerSetting(DataSet source, int tag)
		{
			// The source must be the host object itself, so changes reported for other data sets
			// are dropped.
			if (!host().contains(TAG_GRAPHIC_LAYER) || (object) source != (object) host() || !source.contains(tag))
				return ;
			
			long value = 0L;
			long gray;
			switch (tag)
			{
				case TAG_GRAPHIC_LAYER_ORDER:
					value = host().getIntAt(tag, 0, 0);
					break;
				
				case TAG_GRAPHIC_LAYER_GRAYSCALE:
					if (host().contains(tag))
					{
						// A missing value defaults to 65535, and the one gray level is used for
						// all three color channels.
						gray = host().getIntAt(tag, 0, 65535);
						value = ImagingUtility.dicomRGB(gray, gray, gray);
					}
					break;
				
				case TAG_GRAPHIC_LAYER_RGB:
					if (host().contains(tag))
					{
						value = ImagingUtility.dicomRGB((long) host().getIntAt(tag, 0, 65535), (long) host().getIntAt(tag, 1, 65535), (long) host().getIntAt(tag, 2, 65535));
					}
					break;
			}
			
			// A zero result, such as a layer order of 0, never overwrites the setting, so the
			// previous value stays.
			if (value == 0L)
				return ;
			
			for (int i = 0; i < m_glset.Length; i++)
			{
				// Only the first setting with a matching tag is updated.
				if (m_glset[i].tag != tag)
					continue;
				
				m_glset[i].value = value;
				break;
			}
		}
		
		public override int[] getCandidateTags()
		{
			return new int[]{TAG_CANDIDATE};
		}
		
		public virtual ResourceProvider getResourceProvider()
		{
			return m_rm;
		}
		
		public class GraphicLayerSetting
		{
			public int tag;
			
			public long value;
			
			private GraphicLayer parent;
			
			public GraphicLayerSetting(GraphicLayer _parent, int tag, long value)
			{
				this.parent = _parent;
				this.tag = tag;
				this.value = value;
			}
		}
		
		public class AttributeListener:StateChangeListener
		{
			private GraphicLayer owner;
			
			public virtual void  occurred(object sender, StateChangeEvent e)
			{
				// Quit as much as possible as soon as possible...
				if (e.isRecurrent())
					return ;
				
				DataSet host = (DataSet) e.getSource();
				if (host == null)
					return ;
				
				for (int i = 0; i < e.size(); i++)
				{
					// Only attribute changes carry a tag; other change kinds in the event are
					// skipped.
					if (!(e.@get(i) is AttributeStateChange))
						continue;
					
					this.owner.updateAttribute(host, ((ContentStateChange) ((AttributeStateChange) e.@get(i))).tag());
				}
			}
			
			public AttributeListener(GraphicLayer owner)
			{
				this.owner = owner;
			}
		}
	}
}
