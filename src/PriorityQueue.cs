using System;
using System.Collections.Generic;

/// <summary>
/// Binary heap in a list: the children of i are 2i+1 and 2i+2, and the parent is (i-1)/2. Compare
/// is reversed, so the smallest priority sits at the root and comes out first.
/// </summary>
public class PriorityQueue<T, TPriority> where TPriority : IComparable<TPriority>
{
    private readonly List<Entry> heap = new List<Entry>();

    /// <summary>
    /// Приоритетная очередь.
    /// </summary>
    /// <param name="priorityFunction">Функция для вычисления приоритета элемента.</param>
    public PriorityQueue(Func<T, TPriority> priorityFunction)
    {
        PriorityFunction = priorityFunction ?? throw new ArgumentNullException(nameof(priorityFunction));
    }

    /// <summary>
    /// Gets the count of items in the heap.
    /// </summary>
    public int Count => heap.Count;

    /// <summary>
    /// Проверяет, пуста ли очередь.
    /// </summary>
    public bool IsEmpty => heap.Count == 0;

    /// <summary>
    /// Gets the function used to determine the priority of an item in the priority queue.
    /// </summary>
    public Func<T, TPriority> PriorityFunction { get; }

    /// <summary>
    /// Добавляет элемент в очередь.
    /// </summary>
    /// <param name="item">Элемент для добавления.</param>
    public void Enqueue(T item)
    {
        // Priority is computed once, at insert. Changing the item afterwards does not reorder it.
        Entry entry = new Entry(item, PriorityFunction(item));
        heap.Add(entry);
        HeapifyUp();
    }

    /// <summary>
    /// Извлекает элемент из очереди.
    /// </summary>
    /// <returns>Извлеченный элемент.</returns>
    /// <exception cref="InvalidOperationException">Выбрасывается, когда очередь пуста.</exception>
    public T Dequeue()
    {
        if (IsEmpty)
        {
            throw new InvalidOperationException("PriorityQueue is empty.");
        }

        // Moves the last entry to the root before removing the last slot. With one entry this
        // leaves the list empty, and HeapifyDown stops at once.
        Entry topEntry = heap[0];
        heap[0] = heap[heap.Count - 1];
        heap.RemoveAt(heap.Count - 1);
        HeapifyDown();
        return topEntry.Item;
    }

    /// <summary>
    /// Извлекает все элементы из очереди.
    /// </summary>
    /// <returns>Коллекция извлеченных элементов.</returns>
    public IEnumerable<T> DequeueAll()
    {
        while (!IsEmpty)
        {
            // Lazy: items are removed only as the caller enumerates. Stopping early leaves the
            // rest in the queue.
            yield return Dequeue();
        }
    }

    /// <summary>
    /// Поддерживает свойство кучи вверх, сравнивая приоритет текущего элемента с его родителем и меняя их местами, если необходимо.
    /// </summary>
    private void HeapifyUp()
    {
        int index = heap.Count - 1;
        while (index > 0)
        {
            int parentIndex = (index - 1) / 2;
            // Equal priorities are never swapped, and the order among equal sizes is not kept.
            if (Compare(heap[index].Priority, heap[parentIndex].Priority) <= 0)
            {
                break;
            }
            Swap(index, parentIndex);
            index = parentIndex;
        }
    }

    /// <summary>
    /// Поддерживает свойство кучи вниз, сравнивая приоритет текущего элемента с его дочерними элементами и меняя их местами, если необходимо.
    /// </summary>
    private void HeapifyDown()
    {
        int index = 0;
        while (true)
        {
            int leftChildIndex = 2 * index + 1;
            int rightChildIndex = 2 * index + 2;
            int maxIndex = index;

            // Because Compare is reversed, maxIndex ends on the child with the smaller priority.
            if (leftChildIndex < heap.Count && Compare(heap[leftChildIndex].Priority, heap[maxIndex].Priority) > 0)
            {
                maxIndex = leftChildIndex;
            }

            if (rightChildIndex < heap.Count && Compare(heap[rightChildIndex].Priority, heap[maxIndex].Priority) > 0)
            {
                maxIndex = rightChildIndex;
            }

            if (maxIndex == index)
            {
                break;
            }

            Swap(index, maxIndex);
            index = maxIndex;
        }
    }

    /// <summary>
    /// Меняет местами два элемента в куче.
    /// </summary>
    /// <param name="index1">Индекс первого элемента.</param>
    /// <param name="index2">Индекс второго элемента.</param>
    private void Swap(int index1, int index2)
    {
        Entry temp = heap[index1];
        heap[index1] = heap[index2];
        heap[index2] = temp;
    }

    /// <summary>
    /// Сравнивает два приоритета в обратном порядке их сравнения.
    /// </summary>
    /// <param name="priority1">Первый приоритет.</param>
    /// <param name="priority2">Второй приоритет.</param>
    /// <returns>Отрицательное число, ноль или положительное число, означающее, что первый приоритет выше, равен или ниже, чем второй соответственно.</returns>
    private int Compare(TPriority priority1, TPriority priority2)
    {
        // Sizes 10 and 20: Compare(10, 20) = 20.CompareTo(10) > 0, so 10 ranks above 20.
        return priority2.CompareTo(priority1);
    }

    /// <summary>
    /// A struct, so Swap copies Item and Priority together.
    /// </summary>
    private struct Entry
    {
        public T Item;
        public TPriority Priority;

        public Entry(T item, TPriority priority)
        {
            Item = item;
            Priority = priority;
        }
    }
}
