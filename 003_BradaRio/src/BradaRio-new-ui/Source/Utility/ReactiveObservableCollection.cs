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
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ReactiveObservableCollection()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Clear()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnItemAdded(T x)
		{
		}
	}
}
