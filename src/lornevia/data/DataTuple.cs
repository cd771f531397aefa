/*
 * Pairs an image node with an optional presentation node and takes the image's parent as the
 * series. The name indexer looks for an entity by name, first through the presentation's traversal
 * and then upward from the image.
 */
using System;

namespace lornevia.data
{
	using DataEntity = lornevia.data.model.DataEntity;
	using DataNode = lornevia.data.model.DataNode;

	public abstract class DataTuple
	{
		public abstract DataNode image();

		public abstract DataNode presentation();

		/// <summary>
		/// Needs a non-empty tuple, since image() is dereferenced.
		/// </summary>
		public DataNode series()
		{
			return (image().getParent());
		}

		public bool isEmpty()
		{
			return (image() == null);
		}

		public DataNode Image
		{
			get
			{
				return image();
			}
		}

		public DataNode Presentation
		{
			get
			{
				return presentation();
			}
		}

		public DataNode Series
		{
			get
			{
				return series();
			}
		}

		public bool IsEmpty
		{
			get
			{
				return isEmpty();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("at")]
		public virtual DataEntity this[string name]
		{
			get
			{
				if (isEmpty())
				{
					// An empty tuple, meaning no image, yields null without any search.
					return null;
				}
				DataEntity.TraverseHandler handler = new NameMatchHandler(this, name);
				// A tuple with an image but no presentation is searched from the image upward only.
				DataNode presentationNode = presentation();
				DataEntity entity = (presentationNode == null) ? null : (DataEntity)presentationNode.traverse(handler, null);
				if (entity == null)
				{
					// Reached when there is no presentation or its traversal gave null.
					entity = (DataEntity)(image()).traverseUpward(handler, null, null);
				}
				return entity;
			}
		}

		public class NameMatchHandler : DataEntity.TraverseHandler
		{
			public readonly string name;

			public virtual object handle(DataEntity entity, object relay, java.util.List path)
			{
				// Matches on exact, case-sensitive name equality; relay and path are ignored.
				return ((entity.name().Equals(name)) ? entity : null);
			}

			public NameMatchHandler(DataTuple tuple, string name)
			{
				this.name = name;
			}
		}
	}
}
