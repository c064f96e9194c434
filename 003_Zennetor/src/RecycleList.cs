/*
 * A list of live items backed by a stack of removed ones, so that CreateItem reuses a recycled
 * item before constructing a new one.
 */
using System;
using System.Collections.Generic;

namespace Zennetor
{
  /// <summary>
  /// A list that keep alive elements, recyle them via a stack.
  /// </summary>
  public class RecycleList<T> where T : IRecyclable, new()
  {
    protected List<T> m_Items;
    public List<T> Items
    {
      get { return m_Items; }
      set { m_Items = value; }
    }

    Stack<T> m_recycleStack;

    public RecycleList()
    {
      m_Items = new List<T>();
      m_recycleStack = new Stack<T>();
    }

    public void RemoveAll(Predicate<T> condition)
    {
    }

    public void Remove(T item)
    {
      m_Items.Remove(item);
      // The item is reset through Recycle before it goes onto the stack, so CreateItem can hand it
      // out without further setup.
      item.Recycle();
      m_recycleStack.Push(item);
    }

    public T CreateItem()
    {
      T item = default(T);
      if (m_recycleStack.Count > 0)
      {
        // The most recently removed item is reused first.
        item = m_recycleStack.Pop();
      }
      else
        item = new T();
      m_Items.Add(item);

      return item;
    }

  }
}
