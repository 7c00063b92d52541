/*
 * An event-argument type that adds no data to EventArgs.
 */
using System;

namespace Structure
{
    public class SelectionChangedArgs : EventArgs
    {
    }
}
