// Stand-in for ReactiveUI.Legacy (gone from the served ReactiveUI): ReactiveList<T> and live derived lists, written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Subjects;

namespace ReactiveUI.Legacy
{
    public interface IReactiveCollection<out T> : IEnumerable<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        IObservable<T> ItemsAdded { get; }
    }

    public interface IReactiveList<T> : IList<T>, IReactiveCollection<T>
    {
        void AddRange(IEnumerable<T> items);
        void RemoveRange(int index, int count);
    }

    public interface IReactiveDerivedList<out T> : IReadOnlyList<T>, IReactiveCollection<T>, IDisposable
    {
    }

    public abstract class ReactiveCollectionBase<T> : ObservableCollection<T>
    {
        private readonly Subject<T> _added = new Subject<T>();
        private readonly Subject<T> _removed = new Subject<T>();

        protected ReactiveCollectionBase() { }
        protected ReactiveCollectionBase(IEnumerable<T> items) : base(items ?? Enumerable.Empty<T>()) { }

        public IObservable<T> ItemsAdded => _added;
        public IObservable<T> ItemsRemoved => _removed;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Move) return;
            foreach (T item in e.OldItems ?? Array.Empty<T>()) _removed.OnNext(item);
            foreach (T item in e.NewItems ?? Array.Empty<T>()) _added.OnNext(item);
        }
    }

    public class ReactiveList<T> : ReactiveCollectionBase<T>, IReactiveList<T>, IReadOnlyList<T>, ICollection<T>, IList
    {
        private bool _tracking;

        public ReactiveList() { }
        public ReactiveList(IEnumerable<T> items) : base(items) { }

        internal event Action<T> ItemChanged;

        public bool ChangeTrackingEnabled
        {
            get => _tracking;
            set
            {
                if (_tracking == value) return;
                foreach (var item in this) Track(item, !value);
                _tracking = value;
                foreach (var item in this) Track(item, value);
            }
        }

        public new virtual void Clear() => base.Clear();

        /// <summary>
        /// Each item raises its own Add notification here; the ReactiveUI list can instead raise a
        /// single Reset for a large batch.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList()) Add(item);
        }

        public void RemoveRange(int index, int count)
        {
            for (var i = index + count - 1; i >= index; i--) RemoveAt(i);
        }

        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Track(item, _tracking); }
        protected override void RemoveItem(int index) { Track(this[index], false); base.RemoveItem(index); }
        protected override void SetItem(int index, T item) { Track(this[index], false); base.SetItem(index, item); Track(item, _tracking); }
        protected override void ClearItems() { foreach (var item in this) Track(item, false); base.ClearItems(); }

        private void Track(T item, bool on)
        {
            if (!(item is INotifyPropertyChanged npc)) return;
            npc.PropertyChanged -= OnItemPropertyChanged;
            if (on) npc.PropertyChanged += OnItemPropertyChanged;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) => ItemChanged?.Invoke((T)sender);
    }

    internal sealed class ReactiveDerivedList<TOld, TNew> : ReactiveCollectionBase<TNew>, IReactiveDerivedList<TNew>
    {
        private readonly IEnumerable<TOld> _source;
        private readonly Func<TOld, TNew> _selector;
        private readonly Func<TOld, bool> _filter;
        private readonly Func<TNew, TNew, int> _orderer;
        private List<KeyValuePair<TOld, TNew>> _map = new List<KeyValuePair<TOld, TNew>>();
        private bool _updating;

        public ReactiveDerivedList(IEnumerable<TOld> source, Func<TOld, TNew> selector, Func<TOld, bool> filter, Func<TNew, TNew, int> orderer)
        {
            _source = source;
            _selector = selector ?? throw new ArgumentNullException(nameof(selector));
            _filter = filter;
            _orderer = orderer;
            if (source is INotifyCollectionChanged incc) incc.CollectionChanged += OnSourceChanged;
            if (source is ReactiveList<TOld> list) list.ItemChanged += OnSourceItemChanged;
            Refresh();
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();
        private void OnSourceItemChanged(TOld item) => Refresh();

        private void Refresh()
        {
            var oldMap = _map;
            var used = new bool[oldMap.Count];
            var map = new List<KeyValuePair<TOld, TNew>>();
            foreach (var src in _source.ToList())
            {
                if (_filter != null && !_filter(src)) continue;
                var at = -1;
                for (var i = 0; i < oldMap.Count && at < 0; i++)
                {
                    if (!used[i] && EqualityComparer<TOld>.Default.Equals(oldMap[i].Key, src)) at = i;
                }
                if (at >= 0) used[at] = true;
                map.Add(new KeyValuePair<TOld, TNew>(src, at >= 0 ? oldMap[at].Value : _selector(src)));
            }
            _map = map;
            var wanted = map.Select(p => p.Value);
            if (_orderer != null) wanted = wanted.OrderBy(v => v, Comparer<TNew>.Create((x, y) => _orderer(x, y)));
            Apply(wanted.ToList());
        }

        private void Apply(List<TNew> wanted)
        {
            _updating = true;
            try
            {
                var eq = EqualityComparer<TNew>.Default;
                for (var i = Count - 1; i >= 0; i--)
                {
                    if (!wanted.Contains(this[i])) RemoveAt(i);
                }
                for (var i = 0; i < wanted.Count; i++)
                {
                    if (i < Count && eq.Equals(this[i], wanted[i])) continue;
                    var j = -1;
                    for (var k = i + 1; k < Count && j < 0; k++)
                    {
                        if (eq.Equals(this[k], wanted[i])) j = k;
                    }
                    if (j >= 0) Move(j, i);
                    else Insert(i, wanted[i]);
                }
                while (Count > wanted.Count) RemoveAt(Count - 1);
            }
            finally
            {
                _updating = false;
            }
        }

        private void Guard()
        {
            if (!_updating) throw new InvalidOperationException("Derived collections cannot be modified.");
        }

        protected override void InsertItem(int index, TNew item) { Guard(); base.InsertItem(index, item); }
        protected override void RemoveItem(int index) { Guard(); base.RemoveItem(index); }
        protected override void SetItem(int index, TNew item) { Guard(); base.SetItem(index, item); }
        protected override void MoveItem(int oldIndex, int newIndex) { Guard(); base.MoveItem(oldIndex, newIndex); }
        protected override void ClearItems() { Guard(); base.ClearItems(); }

        public void Dispose()
        {
            if (_source is INotifyCollectionChanged incc) incc.CollectionChanged -= OnSourceChanged;
            if (_source is ReactiveList<TOld> list) list.ItemChanged -= OnSourceItemChanged;
        }
    }

    public static class ObservableCollectionMixin
    {
        public static IReactiveDerivedList<TNew> CreateDerivedCollection<TOld, TNew>(this IEnumerable<TOld> source, Func<TOld, TNew> selector,
            Func<TOld, bool> filter = null, Func<TNew, TNew, int> orderer = null)
            => new ReactiveDerivedList<TOld, TNew>(source, selector, filter, orderer);
    }
}
