/*
 * Event data that carries a keyboard height, fixed when the arguments are created.
 */
using System;

namespace ConclaveApp.Interfaces
{
    public class KeyboardHeightEventArgs:EventArgs
    {
        private double _height;
        public KeyboardHeightEventArgs(double height)
        {
            _height = height;
        }
        public double Height
        {
            get { return _height; }
        }
    }
}
