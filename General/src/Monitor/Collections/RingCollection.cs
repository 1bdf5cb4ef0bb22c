/*
 * A growable first-in, first-out ring buffer. Items are appended at tail and removed at head
 * inside one array, and both indexes wrap to 0 at the end. Head equals tail both when the buffer
 * is empty and when it is full, so size is what tells the two apart. Resizing copies the items in
 * order to the front of a new array, and indexing and the enumerator address items relative to
 * head.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Monitor.Collections
{
	public class RingCollection<T> : IEnumerable<T>
    {
		private T[] array;
		/// <summary>
		/// head is the oldest item's slot, tail the next free slot and size the item count.
		/// </summary>
		private int head, tail, size;
		
		public RingCollection() : this(0)
        {
        }
        
		public RingCollection(int capacity)
        {
			if (capacity < 0)
				throw new ArgumentOutOfRangeException("capacity");
			array = new T[capacity];
			head = 0; tail = 0; size = 0;
		}
		
		public int Capacity
        {
			get { return array.Length; }
			
            set
            {
				// The new value must be at least Count, or Array.Copy throws because dest is too
				// small.
				T[] dest = new T[value];
				if (size > 0) {
					if (head < tail) {
						Array.Copy(array, head, dest, 0, size);
					} else {
						// Wrapped case: with capacity 4, head 2 and size 4, slots 2-3 go to dest
						// 0-1, then slots 0-1 go to dest 2-3.
						Array.Copy(array, head, dest, 0, array.Length - head);
						Array.Copy(array, 0, dest, array.Length - head, tail);
					}
				}
				array = dest;
				head = 0;
				// When the new array is exactly full, the next free slot wraps to 0.
				tail = (size == value) ? 0 : size;
			}
		}
		
		public void Clear()
        {
			if (head < tail) {
				Array.Clear(array, head, size);
			} else {
				Array.Clear(array, 0, tail);
				Array.Clear(array, head, array.Length - head);
			}
			head = 0; tail = 0; size = 0;
		}
		
		public void Append(T item)
        {
			if (size == array.Length) {
				// Grows by half, with a minimum of 8 extra slots, so the initial capacity 0
				// becomes 8, then 16, 24, 36.
				int newcapacity = array.Length * 3 / 2;
				if (newcapacity < (array.Length + 8)) {
					newcapacity = array.Length + 8;
                }
				this.Capacity = newcapacity;
			}
			array[tail] = item;
			tail = (tail + 1 == array.Length) ? 0 : tail + 1;
			size++;
		}
		
		public T Remove()
        {
			if (size == 0) {
				throw new InvalidOperationException();
            }
			T removed = array[head];
			// Clears the slot so the array stops referencing the removed item.
			array[head] = default(T);
			head = (head + 1 == array.Length) ? 0 : head + 1;
			size--;
			return removed;
		}
		
		public int Count
        {
			get { return size; }
		}
		
		public T this[int index] {
			get {
				if (index < 0 || index >= size) {
					throw new IndexOutOfRangeException();
				}
				// head and index are each below the array length, so one subtraction is enough to
				// wrap.
				int actualIndex = head + index;
				if (actualIndex >= array.Length) {
					actualIndex -= array.Length;
				}
				return array[actualIndex];
			}
			
			set {
				if (index < 0 || index >= size) {
					throw new IndexOutOfRangeException();
				}
				int actualIndex = head + index;
				if (actualIndex >= array.Length) {
					actualIndex -= array.Length;
				}
				array[actualIndex] = value;
			}
		}
		
		public T First {
			get {
				if (size == 0) {
					throw new InvalidOperationException();
				}
				return array[head];
			}

			set {
				if (size == 0) {
					throw new InvalidOperationException();
				}
                array[head] = value;
			}
		}
		
		public T Last {
			get {
				if (size == 0) {
					throw new InvalidOperationException();
				}
				return array[(tail == 0) ? array.Length - 1 : tail - 1];
			}
			
			set {
				if (size == 0) {
					throw new InvalidOperationException();
				}
		        array[(tail == 0) ? array.Length - 1 : tail - 1] = value;
			}
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
			return new Enumerator(this);
		}
		
		IEnumerator IEnumerable.GetEnumerator()
        {
			return new Enumerator(this);
		}
		
		/// <summary>
		/// index is -1 before the first MoveNext and -2 after the end or after Dispose. Current
		/// reads through the indexer, so it sees the collection as it is at that moment.
		/// </summary>
		private struct Enumerator : IEnumerator<T>
        {
			private RingCollection<T> collection;
			private int index;
			
			public Enumerator(RingCollection<T> collection)
            {
				this.collection = collection;
				this.index = -1;
			}
			
			public void Dispose()
            {
				index = -2;
			}
			
			public void Reset()
            {
				index = -1;
			}

        	public T Current {
				get {
					if (index < 0) {
						throw new InvalidOperationException();
					}
					return collection[index];
				}
			}
			
			object IEnumerator.Current {
				get {
					if (index < 0) {
                        throw new InvalidOperationException();
					}
					return collection[index];
				}
			}
			
			public bool MoveNext()
            {
				if (index == -2) {
					return false;
				}
				
				index++;
				
				if (index == collection.size) {
					index = -2;
					return false;
				}
				
				return true;
			}
		}
	}
}
