/*
 * Draws a spinning character at the console cursor and advances it by at most one frame per 250
 * ms, however often Animate is called. Each frame writes one character and then moves the cursor
 * back one column, so the next frame overwrites it in place.
 */
using System;

namespace V10CodeUpg
{
    public class ConsoleAnimator
    {
        private int counter;
        private DateTime timestamp;

        public ConsoleAnimator()
        {
            counter = 0;
        }
        
        public void Animate()
        { 
            // timestamp starts at the DateTime default, so the first call always draws a frame;
            // later calls within 250 ms of the last frame do nothing.
            if (DateTime.Now.Subtract(timestamp).TotalMilliseconds > 250)
            {
                timestamp = DateTime.Now;                
                counter++;
                switch (counter % 4)
                {
                    case 0:                        
                        Console.Write("/");
                        break;
                    case 1:                        
                        Console.Write("-");
                        break;
                    case 2:                        
                        Console.Write("\\");
                        break;
                    case 3:                        
                        Console.Write("|");
                        break;
                }

                Console.SetCursorPosition(Console.CursorLeft - 1, Console.CursorTop);
            }
        }
    }
}
