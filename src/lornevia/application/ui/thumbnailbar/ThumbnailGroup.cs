using lornevia.data.model;

namespace lornevia.application.ui.thumbnailbar
{
	/**
	 * The ThumbnailGroup encapsulates a criteria that is used to group one or more
	 * thumbnails together, into a group. This group can then be displayed within a 
	 * thumbnail bar as a separate unit.
	 */
	public class ThumbnailGroup {

		/**
		 * The criteria for thumbnails to belong to this group.
		 */
		private DataSet criteria;

		/**
		 * The cached list of thumbnails in this group.
		 */
		private java.util.List thumbnails;

		/**
		 * The comparator that will be used to sort the list of thumbnails according
		 * to their association with this group.
		 */
		private java.util.Comparator comparator;
		
		/**
		 * Instantiate a ThumbnailGroup with a critera.
		 *
		 * @param  criteria  The criteria used to group multiple thumbnails 
		 *                   together as a group.
		 */
		public ThumbnailGroup( DataSet criteria ) : this( criteria, null ){
		}

		/**
		 * Instantiate a ThumbnailGroup with a critera and a comparator used to 
		 * control the order of thumbnails within in the group.
		 *
		 * @param  criteria    The criteria used to group multiple thumbnails
		 *                     together as a group.
		 * @param  comparator  The comparator used to control the order of 
		 *                     thumbnails within the group.
		 */
		public ThumbnailGroup( DataSet criteria, java.util.Comparator comparator ){

			this.criteria = criteria;
			// The list starts empty, so getThumbnails never returns null.
			thumbnails = new java.util.ArrayList();
			this.comparator = comparator;
		}

		/**
		 * Get the criteria for thumbnails to belong to this group.
		 *
		 * @return  A copy of the criteria that will be used to group thumbnails,
		 *          or null if no value previously assigned.
		 */
		public virtual DataSet getCriteria(){	

			if( criteria == null ){

				return null;
			}

			// A copy is returned so callers cannot alter the criteria this group was built with.
			DataSet copyOfCriteria = 
					(DataSet)criteria.copy();

			return copyOfCriteria;
		}

		/**
		 * Get the thumbnails that belong to this group.
		 *
		 * @return  The list of thumbnails for this group, or an empty list if
		 *          no thumbnails have been assigned to this group yet.
		 */
		public virtual java.util.List getThumbnails(){

			// The view is read-only yet live, so it reflects later adds and removes; callers must
			// not modify it.
			java.util.List readOnlyThumbnails = 
					java.util.Collections.unmodifiableList( thumbnails );
		
			return readOnlyThumbnails;
		}

		/**
		 * Find the thumbnail containing a given set, within this group.
		 *
		 * @param  images  The set to find within this group. The Thumbnail that
		 *                 contains this set will be returned.
		 * @return         The Thumbnail that contains the passed set. Null if
		 *                 no such Thumbnail is found.
		 */
		public virtual Thumbnail getThumbnail( lornevia.data.DataSource images ){

			java.util.Iterator iter = thumbnails.iterator();

			while( iter.hasNext() ){

				Thumbnail currentThumbnail = (Thumbnail)iter.next();
			
				// Matches by reference, not equals: a separate but equal set will not be found.
				if( (object)currentThumbnail.getImages() == (object)images ){

					return currentThumbnail;
				}
			}

			return null;
		}

		/**
		 * Add a thumbnail to the group.
		 *
		 * @param  thumbnail  The thumbnail to be added to the group.
		 */
		public virtual void addThumbnail( Thumbnail thumbnail ){

			// Membership uses equals, so adding an already present thumbnail leaves the list and
			// its order unchanged.
			if( thumbnails.contains( thumbnail ) ){

				return;
			}
		
			thumbnails.add( thumbnail );
			if( comparator != null ){

				// The list is re-sorted after each insertion, so it stays in comparator order;
				// with no comparator, insertion order is kept.
				java.util.Collections.sort( thumbnails, comparator );
			}
		}

		/**
		 * Remove a thumbnail from the group.
		 *
		 * @param  thumbnail  The thumbnail to be removed from the group.
		 */
		public virtual void removeThumbnail( Thumbnail thumbnail ){

			if( !thumbnails.contains( thumbnail ) ){

				return;
			}
		
			thumbnails.remove(thumbnail);
			if( comparator != null ){

				// Removing does not break sort order, so this sort leaves the order unchanged.
				java.util.Collections.sort( thumbnails, comparator );
			}
		}

		/// <summary>
		/// Setting null keeps the current order; later adds then append at the end.
		/// </summary>
		public virtual void setComparator( java.util.Comparator comparator ){

			this.comparator = comparator;
			if( comparator != null ){

				java.util.Collections.sort( thumbnails, comparator );
			}
		}
	}
}
