/*
 * Adapts two delegates, a conformity test and a merge action, to the DataSet.Join interface.
 * Equality and hash code are based on both delegates, so two deputies built from equal delegate
 * pairs compare equal and hash alike.
 */
using System;


namespace lornevia.data.model
{
   public class DataSetJoinDeputy : DataSet.Join
   {
      private Delegate _match;
      private Delegate _merge;

      public DataSetJoinDeputy(DataSetConformsHandler match, DataSetMergeHandler merge)
      {
         _match = match;
         _merge = merge;
      }

      public override bool Equals(object other)
      {
          return other is DataSetJoinDeputy &&
                  _match.Equals(((DataSetJoinDeputy)other)._match) &&
                  _merge.Equals(((DataSetJoinDeputy)other)._merge);
      }

      public override int GetHashCode()
      {
         return _merge.GetHashCode() ^ _match.GetHashCode();
      }
      public virtual bool conforms(DataSet sds, DataSet gds)
      {
          return ((DataSetConformsHandler)_match)(sds, gds);
      }

      public virtual void merge(DataSet stem, DataAttribute satt, DataEntity gent)
      {
          ((DataSetMergeHandler)_merge)(stem, satt, gent);
      }
   }

}
