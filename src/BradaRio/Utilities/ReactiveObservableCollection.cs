/*
 * A ReactiveList that mirrors its contents into an optional ObservableCollection. Additions and
 * removals reach the mirror through subscriptions made in the constructor, and Clear empties both.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;
using ReactiveUI.Legacy;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace BradaRio.Utilities
{
	public class ReactiveObservableCollection<T> : ReactiveList<T>
	{
		private ObservableCollection<T> _observableCollection;

		public ObservableCollection<T> ObservableCollection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The new collection is not emptied first, so the list's items are appended after
				// whatever it already held; assigning null stops the mirroring.
				_observableCollection = value;
				foreach (var item in this)
				{
					_observableCollection?.Add(item);
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ReactiveObservableCollection()
		{
			ItemsAdded.Subscribe(OnItemAdded);
			ItemsRemoved.Subscribe(OnItemRemoved);
		}

		public ReactiveObservableCollection(IEnumerable<T> items) : this()
		{
			// These items arrive before any mirror is set, so they reach one only when the
			// ObservableCollection setter copies them.
			AddRange(items);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Clear()
		{
			base.Clear();
			_observableCollection?.Clear();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnItemAdded(T x)
		{
			_observableCollection?.Add(x);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnItemRemoved(T x)
		{
			_observableCollection?.Remove(x);
		}
	}
}
