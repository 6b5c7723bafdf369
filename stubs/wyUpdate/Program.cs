// Stand-in for wyUpdate.exe, the third-party updater the install flow writes out and runs:
// it says what it was asked and exits 0.
using System;

static class Program
{
    static int Main(string[] args)
    {
        Console.WriteLine("wyUpdate stand-in in " + Environment.CurrentDirectory + ", asked: " + string.Join(" ", args));
        return 0;
    }
}
