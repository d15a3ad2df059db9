/*
 * Prints its start folder in one line, then exits.
 */
using System;

namespace LiveAnimation
{
    /// <summary>
    /// LiveAnimation.exe の代役。起動したことと、どのフォルダで起動したかを1行出して終わる
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Console.WriteLine("LiveAnimation started in " + Environment.CurrentDirectory);
        }
    }
}
