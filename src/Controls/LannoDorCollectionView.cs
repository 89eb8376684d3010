/*
 * Provides a list collection view that can stop following changes to its source while hidden, plus
 * a view source whose IsDisplayed property switches that on and off. Hiding sets
 * PreventCollectionChanged, so every change notification is dropped. Showing again clears it and
 * calls Refresh to rebuild the view from the source.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Data;
using static System.Windows.FrameworkPropertyMetadataOptions;

namespace LannoDor.Controls;

public class LannoDorCollectionView : ListCollectionView
{
    public LannoDorCollectionView(IList collection) : base(collection)
    {
    }
    public bool PreventCollectionChanged { get; set; }
    /// <summary>
    /// An Add of one item passes through unchanged. An Add of several items, and every Remove, is
    /// turned into a Reset. Because &amp;&amp; binds tighter than ||, a Remove is reset whatever
    /// its item count.
    /// </summary>
    protected override void ProcessCollectionChanged(NotifyCollectionChangedEventArgs args)
    {
        if (PreventCollectionChanged)
        {
            return;
        }
        if (args.Action == NotifyCollectionChangedAction.Add && args.NewItems.Count != 1|| args.Action == NotifyCollectionChangedAction.Remove)
        {
            base.ProcessCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            return;
        }
        base.ProcessCollectionChanged(args);
    }
}

public class LannoDorCollectionViewSource : CollectionViewSource
{
    /// <summary>
    /// Defaults to true, so the view follows changes until this is set false; the callback runs
    /// only when the value actually changes.
    /// </summary>
    public static readonly DependencyProperty IsDisplayedProperty =
        DependencyProperty.Register(nameof(IsDisplayed), typeof(bool), typeof(LannoDorCollectionViewSource),
            new PropertyMetadata(true, (o, args) =>
            {
                (o as LannoDorCollectionViewSource)?.OnDisplayedChanged(args.NewValue as bool? ?? false);
            }));

    public bool IsDisplayed
    {
        get => (bool)GetValue(IsDisplayedProperty);
        set => SetValue(IsDisplayedProperty, value);
    }

    /// <summary>
    /// Does nothing unless View is a LannoDorCollectionView. The Refresh on showing is needed
    /// because notifications dropped while hidden leave the view out of step with its source.
    /// </summary>
    private void OnDisplayedChanged(bool isDisplayed)
    {
        var collectionView = View as LannoDorCollectionView;
        if (collectionView == null)
        {
            return;
        }
        collectionView.PreventCollectionChanged = !isDisplayed;
        if (isDisplayed)
        {
            collectionView.Refresh();
        }
    }
}
