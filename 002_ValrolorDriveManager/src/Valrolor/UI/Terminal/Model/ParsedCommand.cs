/*
 * A command line typed into the Terminal control: the first word is the name, the other words are
 * the arguments.
 */
using System;

namespace Valrolor.UI.Terminal.Model
{
    public class ParsedCommand
    {
        private static readonly char[] Separators = new char[] { ' ', '\t' };

        public string Name { get; private set; }
        public string[] Args { get; private set; }

        public ParsedCommand(string name, string[] args)
        {
            Name = name;
            Args = args;
        }

        /// <summary>
        /// "Speed 100" gives the name "Speed" and the one argument "100"; an empty line gives null.
        /// </summary>
        public static ParsedCommand Parse(string line)
        {
            string[] words = (line ?? "").Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return null;
            }
            string[] args = new string[words.Length - 1];
            Array.Copy(words, 1, args, 0, args.Length);
            return new ParsedCommand(words[0], args);
        }
    }
}
