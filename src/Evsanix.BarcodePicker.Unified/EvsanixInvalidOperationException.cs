/*
 * An InvalidOperationException of the library's own type, carrying just a message.
 */
using System;

namespace Evsanix.BarcodePicker.Unified
{
    public sealed class EvsanixInvalidOperationException : InvalidOperationException
    {
        public EvsanixInvalidOperationException(string message) : base(message)
        {
        }
    }
}
