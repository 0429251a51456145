/*
 * Extends ObservableCollection so that an item's own property changes are also reported, through
 * one ItemPropertyChanged event with the item and the property name. Each override hooks or
 * unhooks the item's PropertyChanged before the base call, so a handler is always in place by the
 * time CollectionChanged is raised. Items that do not implement INotifyPropertyChanged are stored
 * but never reported.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace pelriVio.Core.Common.Collections;

public class ItemPropertyChangedEventArgs<T> : EventArgs
{
    public ItemPropertyChangedEventArgs(T item, string propertyName)
    {
        Item = item;
        PropertyName = propertyName;
    }

    public T Item { get; }
    public string PropertyName { get; }
}

/// <summary>
/// An observable list that also reports property changes of the items it holds.
/// </summary>
public class ObservableItemList<T> : ObservableCollection<T>
{
    public event EventHandler<ItemPropertyChangedEventArgs<T>> ItemPropertyChanged;

    protected override void InsertItem(int index, T item)
    {
        Attach(item);
        base.InsertItem(index, item);
    }

    /// <summary>
    /// Unhooking the item being replaced matters: without it, the old item would keep raising
    /// ItemPropertyChanged on this list.
    /// </summary>
    protected override void SetItem(int index, T item)
    {
        Detach(this[index]);
        Attach(item);
        base.SetItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
        Detach(this[index]);
        base.RemoveItem(index);
    }

    /// <summary>
    /// The base call raises a Reset that carries no items, so every item has to be unhooked before
    /// it runs.
    /// </summary>
    protected override void ClearItems()
    {
        foreach (var item in this)
            Detach(item);
        base.ClearItems();
    }

    /// <summary>
    /// An item added twice is subscribed twice, so one change raises ItemPropertyChanged twice;
    /// removing one copy drops one subscription.
    /// </summary>
    private void Attach(T item)
    {
        if (item is INotifyPropertyChanged notifying)
            notifying.PropertyChanged += OnItemPropertyChanged;
    }

    private void Detach(T item)
    {
        if (item is INotifyPropertyChanged notifying)
            notifying.PropertyChanged -= OnItemPropertyChanged;
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        => ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs<T>((T)sender, e.PropertyName));
}
