/*
 * Generic event data that wraps one value; the value is public to read and is set only by the
 * constructor.
 */
using System;

namespace BradaRio.Utilities
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs( T value )
        {
            Value = value;
        }

        public T Value
        {
            private set;
            get;
        }
    }
}
