/*
 * Raises an EventArgs<T> handler with a wrapped value, and does nothing when no handler is
 * attached.
 */
using System;

namespace BradaRio.Utilities
{
	public static class EventExtensions
	{
		public static void Invoke<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
		{
			handler?.Invoke(sender, new EventArgs<T>(value));
		}
	}
}
