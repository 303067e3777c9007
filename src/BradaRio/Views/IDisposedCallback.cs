/*
 * For objects that raise an event when they are disposed.
 */
using System;

namespace BradaRio.Views
{
    public interface IDisposedCallback
    {
        event EventHandler Disposed;
    }
}
