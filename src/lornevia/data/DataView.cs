/*
 * DataView is an abstract multi-dimensional view of image nodes, addressed either by a DataPoint
 * or by an SOP instance string. Subclasses supply the rank, the length of each dimension and the
 * image and presentation lookups. span, the Rank and Span properties and ToString are all built on
 * those members. A single TupleAccessor, created in the constructor, hands out small tuples that
 * keep only an address and re-query the view on each image or presentation call.
 */
using System;
using java.lang;
using java.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data
{
    abstract public class DataView : DataSource, AtomicUpdateable, PresentationMap
    {
        public abstract int rank();

        public abstract int length(int dimension);

        public int[] span()
        {
            // span calls length once per dimension, so a rank of zero yields an empty array.
            int[] lengths = new int[rank()];
            for (int dimension = 0; dimension < lengths.Length; dimension++)
                lengths[dimension] = length(dimension);
            return lengths;
        }

        public abstract DataNode image(DataPoint point);

        public abstract DataNode image(string sopInstance);

        public abstract DataNode presentation(DataPoint point);

        public abstract DataNode presentation(DataNode image);

        public abstract bool contains(DataNode image);

        public int Rank
        {
            get { return rank(); }
        }

        public int[] Span
        {
            get { return span(); }
        }

        public override string ToString()
        {
            // For rank 2 with lengths 3 and 4, this builds "…/[3,4," and then overwrites the
            // trailing comma to give "…/[3,4]". With rank zero there is no comma, so the '['
            // itself becomes ']'.
            StringBuffer b = new StringBuffer(base.ToString()).append("/[");
            for (int d = 0; d < rank(); d++)
                b.append(length(d)).append(',');
            b.setCharAt(b.length() - 1, ']');
            return b.ToString();
        }

        private readonly TupleAccessor _tuples;

        public DataView()
        {
            // Passing this here is workable because the accessor constructor only stores and
            // checks the reference; it calls no abstract member before the subclass finishes
            // initialising.
            this._tuples = new TupleAccessor(this);
        }

        public TupleAccessor tuples()
        {
            return _tuples;
        }

        public TupleAccessor Tuples
        {
            get { return tuples(); }
        }

        public class TupleAccessor : EnumerableIterable
        {
            private DataView _data_view;

            public TupleAccessor(DataView dataView)
            {
                // The reference is stored before the check, but the constructor still throws when
                // it is null.
                this._data_view = dataView;
                if (dataView == null)
                    throw new NullPointerException();
            }

            [System.Runtime.CompilerServices.IndexerName("at")]
            public DataTuple this[string sopInstance]
            {
                get { return new SopTuple(_data_view, sopInstance); }
            }

            [System.Runtime.CompilerServices.IndexerName("at")]
            public DataTuple this[int i]
            {
                get { return new PointTuple(_data_view, new DataPoint(i)); }
            }

            [System.Runtime.CompilerServices.IndexerName("at")]
            public DataTuple this[int i, int j]
            {
                get { return new PointTuple(_data_view, new DataPoint(i, j)); }
            }

            [System.Runtime.CompilerServices.IndexerName("at")]
            public DataTuple this[params int[] index]
            {
                // The params form wraps the indices in a DataPoint and delegates to the DataPoint
                // indexer, so every numeric indexer yields a PointTuple.
                get { return this[new DataPoint(index)]; }
            }

            [System.Runtime.CompilerServices.IndexerName("at")]
            public DataTuple this[DataPoint point]
            {
                get { return new PointTuple(_data_view, point); }
            }

            public override Iterator iterator()
            {
                // The span is taken once when the iterator is created, so later changes to the
                // view's lengths are not seen by that iterator.
                return new TupleIterator(this, _data_view.span());
            }

            public class TupleIterator : DataPoint.Span
            {
                private TupleAccessor _accessor;

                public TupleIterator(TupleAccessor accessor, int[] _span)
                    : base(_span)
                {
                    this._accessor = (accessor);
                    if (accessor == null)
                        throw new NullPointerException();
                }

                public override object next()
                {
                    // The base span yields one DataPoint per position, and each one is wrapped in
                    // a new tuple bound to the same view.
                    return new PointTuple(_accessor._data_view, (DataPoint)base.next());
                }
            }
        }

        private class PointTuple : DataTuple
        {
            private readonly DataPoint _point;

            private DataView _view;

            /// <summary>
            /// Only the view is null-checked; the point is stored as given.
            /// </summary>
            public PointTuple(DataView b, DataPoint point)
            {
                this._view = b;
                if (b == null)
                    throw new NullPointerException();
                this._point = point;
            }

            public override DataNode image()
            {
                return _view.image(this._point);
            }

            public override DataNode presentation()
            {
                return _view.presentation(this._point);
            }
        }

        private class SopTuple : DataTuple
        {
            private readonly string _sopInstance;

            private DataView _view;

            public SopTuple(DataView b, string sopInstance)
            {
                this._view = b;
                if (b == null)
                    throw new NullPointerException();
                this._sopInstance = sopInstance;
            }

            public override DataNode image()
            {
                return _view.image(this._sopInstance);
            }

            public override DataNode presentation()
            {
                // Unlike PointTuple, this resolves the image by SOP instance first and then asks
                // for its presentation through the DataNode overload.
                return _view.presentation(image());
            }
        }

    }
}
