/*
 * Wraps a single Weight value, which defaults to 0, for COM clients.
 */
using System.Runtime.InteropServices;

namespace Evraria.Entities
{
    [ComVisible(true)]
    public class OutDataType
    {
        public OutDataType()
        {
        }

        public double Weight { get; set; }
    }
}
