using System;

namespace BradaRio.Services
{
    public class WaitUntilTasksEventArgs : EventArgs
    {
    }
}
