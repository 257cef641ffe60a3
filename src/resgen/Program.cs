/*
 * Entry point that only creates an instance of the resource class adminVG and then exits.
 */
using resgen;

namespace resgen
{
    class Program
    {
        static void Main(string[] args)
        {
            var resources = new adminVG();
        }
    }
}
