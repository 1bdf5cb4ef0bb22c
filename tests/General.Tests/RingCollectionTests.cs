/*
 * Exercises RingCollection through its public surface: growth while appending, wrap-around after
 * removals, indexer reads and writes, and exceptions on empty or invalid use.
 */
using System;
using System.Linq;
using Monitor.Collections;
using Xunit;

namespace General.Tests
{
    public class RingCollectionTests
    {
        [Fact]
        public void GrowsKeepingTheOrder()
        {
            RingCollection<int> ring = new RingCollection<int>();
            for (int i = 0; i < 20; i++) ring.Append(i);

            Assert.Equal(20, ring.Count);
            // Capacity is checked apart from Count: 20 appends leave 24 slots.
            Assert.Equal(24, ring.Capacity);
            Assert.Equal(Enumerable.Range(0, 20), ring);
        }

        [Fact]
        public void WrapsAroundTheEnd()
        {
            RingCollection<int> ring = new RingCollection<int>(4);
            ring.Append(1); ring.Append(2); ring.Append(3);
            Assert.Equal(1, ring.Remove());
            Assert.Equal(2, ring.Remove());
            // Two removals free room, so three appends fit in capacity 4 by wrapping rather than
            // growing.
            ring.Append(4); ring.Append(5); ring.Append(6);

            Assert.Equal(4, ring.Capacity);
            Assert.Equal(new[] { 3, 4, 5, 6 }, ring);
            Assert.Equal(3, ring.First);
            Assert.Equal(6, ring.Last);
            // The index counts from the first element: ring[2] is 5 in 3, 4, 5, 6.
            Assert.Equal(5, ring[2]);

            ring[2] = 50;
            // A fifth append into a full ring of four grows it, and the written 50 must survive.
            ring.Append(7);
            Assert.Equal(new[] { 3, 4, 50, 6, 7 }, ring);
        }

        [Fact]
        public void EmptyOrOutOfRangeThrows()
        {
            RingCollection<string> ring = new RingCollection<string>();

            Assert.Throws<InvalidOperationException>(() => ring.Remove());
            Assert.Throws<InvalidOperationException>(() => ring.First);
            Assert.Throws<InvalidOperationException>(() => ring.Last);
            ring.Append("a");
            Assert.Throws<IndexOutOfRangeException>(() => ring[1]);
            Assert.Throws<ArgumentOutOfRangeException>(() => new RingCollection<string>(-1));
        }
    }
}
