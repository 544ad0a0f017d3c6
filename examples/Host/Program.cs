// The host program: Unity's part and no more. It lays out the scenes and prefabs (Layout), runs
// frames at about 60 a second in real time until Application.Quit, and applies commands read
// from standard input between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Lines are filled on the reader thread and drained on the main loop, hence a concurrent
        /// queue.
        /// </summary>
        static readonly ConcurrentQueue<string> s_commands = new ConcurrentQueue<string>();

        public static void Main()
        {
            Layout.RegisterAll();
            EngineHost.LoadScene(0);

            // The end of input does not stop the program; only quit does.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    s_commands.Enqueue(line);
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!EngineHost.QuitRequested)
            {
                string command;
                while (s_commands.TryDequeue(out command))
                    apply(command.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries));

                double now = clock.Elapsed.TotalSeconds;
                // The frame delta is capped at 0.1 s, so a half-second stall runs as one frame of
                // 0.1.
                EngineHost.RunFrame((float)Math.Min(now - last, 0.1));
                last = now;
                // Sleeps whatever is left of a 1/60 s frame, about 16.7 ms, counted from the time
                // read before the frame, with a 1 ms floor. For example, if commands and frame
                // took 5 ms, it sleeps about 11 ms.
                Thread.Sleep(Math.Max(1, (int)((last + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000)));
            }
        }

        static float number(string text)
        {
            // Invariant culture makes "0.5" parse the same way whatever the system locale is.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static void apply(string[] words)
        {
            try
            {
                // A blank or whitespace-only line splits into no words and falls to the empty
                // case.
                switch (words.Length == 0 ? "" : words[0])
                {
                    case "send":
                        var target = GameObject.Find(words[1]);
                        if (target == null)
                            Console.WriteLine("No object " + words[1]);
                        else
                            target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                        break;
                    case "axis":
                        Input.SetAxis(words[1], number(words[2]));
                        break;
                    case "key":
                        // Enum.Parse throws ArgumentException for an unknown key name, which the
                        // handler below catches.
                        Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                        break;
                    case "mouse":
                        Input.mousePosition = new Vector3(number(words[1]), number(words[2]));
                        break;
                    case "show":
                        Console.Write(EngineHost.Picture());
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    case "":
                        break;
                    default:
                        Console.WriteLine("Commands: send OBJECT METHOD [ARG], axis NAME VALUE, key KEYCODE, mouse X Y, show, quit");
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Console.WriteLine("Bad command: " + string.Join(" ", words));
            }
        }
    }
}
