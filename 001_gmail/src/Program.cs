/*
 * Turns key=value command-line arguments into a dictionary, hands it to Gmail.SetParams, sends
 * once, and returns 0 on success or 1 on failure.
 */
using System;
using System.Collections.Generic;

namespace gmail
{
    class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine("Email Utility Copyright (C) 2009-2010 Example Author, author@mail.example");

            Gmail gmail = new Gmail();

            Dictionary<string, string> dict = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                // Only a split into exactly two parts is kept, so a value containing '=' is
                // dropped; a repeated key makes Dictionary.Add throw ArgumentException.
                string[] da = args[i].Split("=".ToCharArray());
                if (da.Length == 2)
                {
                    dict.Add(da[0], da[1].Trim("\"".ToCharArray()));
                }
            }

            int iret = 0;

            gmail.SetParams(dict);
            if (gmail.send())
            {
                Console.WriteLine("Message was delivered OK");
            }
            else
            {
                Console.WriteLine("Delivering Failure");
                iret = 1;
            }
            return iret;
        }

    }
}
