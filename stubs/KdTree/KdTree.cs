// Stand-in for the KdTree library (not served by the package registry here): the members the
// app calls. Nearest neighbours are found by a plain scan of the points, nearest first.
using System;
using System.Collections.Generic;
using System.Linq;
using KdTree.Math;

namespace KdTree
{
    public class KdTreeNode<TKey, TValue>
    {
        public KdTreeNode(TKey[] point, TValue value) { Point = point; Value = value; }
        public TKey[] Point { get; }
        public TValue Value { get; }
    }

    public class KdTree<TKey, TValue>
    {
        private readonly int mDimensions;
        private readonly ITypeMath<TKey> mMath;
        private readonly List<KdTreeNode<TKey, TValue>> mNodes = new List<KdTreeNode<TKey, TValue>>();

        public KdTree(int dimensions, ITypeMath<TKey> typeMath)
        {
            mDimensions = dimensions;
            mMath = typeMath;
        }

        public int Count { get { return mNodes.Count; } }

        /// <summary>Adds a point; a point already held is not added again.</summary>
        public bool Add(TKey[] point, TValue value)
        {
            if (point.Length != mDimensions) throw new ArgumentException("point has " + point.Length + " dimensions, the tree " + mDimensions);
            if (mNodes.Any(n => n.Point.SequenceEqual(point))) return false;
            mNodes.Add(new KdTreeNode<TKey, TValue>(point, value));
            return true;
        }

        public KdTreeNode<TKey, TValue>[] GetNearestNeighbours(TKey[] point, int count)
        {
            return mNodes.OrderBy(n => mMath.DistanceSquaredBetweenPoints(point, n.Point)).Take(count).ToArray();
        }
    }
}

namespace KdTree.Math
{
    public interface ITypeMath<T>
    {
        T DistanceSquaredBetweenPoints(T[] a, T[] b);
    }

    public class IntMath : ITypeMath<int>
    {
        public int DistanceSquaredBetweenPoints(int[] a, int[] b)
        {
            long sum = 0;
            for (int i = 0; i < a.Length; i++)
            {
                long d = (long)a[i] - b[i];
                sum += d * d;
            }
            return (int)System.Math.Min(sum, int.MaxValue);
        }
    }
}
