// Stands in for IngameDebugConsole's ConsoleMethod attribute: marks a static method as a console
// command, with the word typed to run it and a description. The stand-in has no console to type in.
using System;

namespace IngameDebugConsole
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ConsoleMethodAttribute : Attribute
    {
        public string Command { get; }
        public string Description { get; }

        public ConsoleMethodAttribute(string command, string description)
        {
            Command = command;
            Description = description;
        }
    }
}
