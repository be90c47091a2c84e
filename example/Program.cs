/*
 * Boots the scenes on a data folder, then reads commands from standard input until end of input or
 * "quit". On each line it drops everything from "#" on and skips the line if nothing is left. Run
 * splits a command into words and dispatches on the first word. Errors are printed and the loop
 * goes on; PlayerPrefs are saved on the way out.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host program: boots the engine stand-in on a data folder (the first argument, else "data" beside the
/// program) and runs commands from standard input, one a line ("#" starts a comment). See README.md.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // A relative folder argument is resolved against the current directory.
        Scenes.Boot(args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(AppContext.BaseDirectory, "data"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            int hash = line.IndexOf('#');
            string command = (hash >= 0 ? line.Substring(0, hash) : line).Trim();
            if (command.Length == 0) continue;
            if (command == "quit") break;
            // Setters called through reflection throw their errors wrapped in
            // TargetInvocationException, so the catch prints the inner error's message.
            try { Run(command); }
            catch (Exception e) { Engine.Print("error: " + command + ": " + (e is TargetInvocationException ? e.InnerException : e).Message); }
        }
        // This runs after both "quit" and end of input.
        PlayerPrefs.Save();
        return 0;
    }

    public static void Run(string command)
    {
        // Empty entries are dropped, so repeated spaces do not shift the word positions.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "set": Set(words[1], words.Skip(2).ToArray()); break;
            case "load": Engine.LoadLevel(int.Parse(words[1])); break;
            case "wait": Engine.Run(float.Parse(words[1])); break;
            case "press": Pointer().Press(rest); break;
            case "release": Pointer().Release(rest); break;
            case "tap": Pointer().Tap(rest); break;
            case "drag":
                // The last two words are the numbers and the words before them form the name:
                // "drag Slide Pad 1 2" drags "Slide Pad" with 1 and 2.
                Pointer().Drag(string.Join(" ", words.Skip(1).Take(words.Length - 3)), float.Parse(words[^2]), float.Parse(words[^1]));
                break;
            case "tilt": Input.acceleration = new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3])); break;
            case "click": Engine.Click(rest); break;
            case "add":
                // The name must be a full type name in the assembly that defines GameMaster.
                Type type = typeof(GameMaster).Assembly.GetType(rest) ?? throw new ArgumentException("no component " + rest);
                new GameObject(rest).AddComponent(type);
                break;
            default: throw new ArgumentException("unknown command");
        }
    }

    static UIManager Pointer()
    {
        return UIManager.instance ?? throw new InvalidOperationException("no scene with buttons is loaded");
    }

    /// <summary>The menu's part: GlobalGameOptions.SetNAME(VALUE...), or its public static field NAME.</summary>
    static void Set(string name, string[] values)
    {
        Type options = typeof(GlobalGameOptions);
        // The setter is matched by name and by parameter count, so the same option name with a
        // different number of values falls through to the field lookup.
        MethodInfo setter = options.GetMethods().FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == values.Length);
        if (setter != null)
        {
            ParameterInfo[] ps = setter.GetParameters();
            setter.Invoke(null, ps.Select((p, i) => Convert(values[i], p.ParameterType)).ToArray());
            return;
        }
        FieldInfo field = options.GetField(name, BindingFlags.Public | BindingFlags.Static)
            ?? throw new ArgumentException("no option " + name);
        field.SetValue(null, Convert(string.Join(" ", values), field.FieldType));
    }

    static object Convert(string value, Type type)
    {
        // Enum names match case-insensitively. Other values convert with the invariant culture, so
        // decimals use a dot.
        if (type.IsEnum) return Enum.Parse(type, value, true);
        return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }
}
