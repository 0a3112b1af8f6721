/*
 * Runs developer commands typed while the console is open. Initialize must run first: it makes
 * this object the instance, hides the holder and adds help. Until then the static open and close
 * calls do nothing, and GetIsConsoleOpen returns false. Run chooses how to call a command from its
 * delegate type and argument count, and Print replaces the output text each time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Typed developer console. Commands are kept statically, so they can be added before the console
/// is loaded; while open it reads typed text and runs "name arg arg" on Enter, with quotes around
/// an argument that holds spaces.
/// </summary>
public class GameConsole : MonoBehaviour
{
    class Command
    {
        public Delegate callback;
        public string description;
    }

    static Dictionary<string, Command> commands = new Dictionary<string, Command>();
    static GameConsole instance;
    static bool isOpen;

    public GameObject consoleHolder;
    public Text inputText;
    public Text outputText;

    string currentInput = string.Empty;

    public void Initialize()
    {
        instance = this;
        isOpen = false;
        consoleHolder.SetActive(false);
        // Re-adding help on every Initialize is harmless, since Add overwrites the existing entry.
        AddCallback("help", PrintHelp, "List the console commands.");
    }

    public static bool IsInitialized()
    {
        return instance != null;
    }

    public static void OpenConsole()
    {
        if (!IsInitialized())
            return;
        isOpen = true;
        instance.currentInput = string.Empty;
        instance.consoleHolder.SetActive(true);
        instance.RefreshInput();
    }

    public static void CloseConsole()
    {
        if (!IsInitialized())
            return;
        isOpen = false;
        instance.consoleHolder.SetActive(false);
    }

    public static bool GetIsConsoleOpen()
    {
        return IsInitialized() && isOpen;
    }

    public static void AddCallback(string name, Action callback, string description) { Add(name, callback, description); }
    public static void AddCallback(string name, Action<bool> callback, string description) { Add(name, callback, description); }
    public static void AddCallback(string name, Action<int> callback, string description) { Add(name, callback, description); }
    public static void AddCallback(string name, Action<string> callback, string description) { Add(name, callback, description); }
    public static void AddCallback(string name, Action<List<string>> callback, string description) { Add(name, callback, description); }

    static void Add(string name, Delegate callback, string description)
    {
        // Keys are lowercased, so Help and HELP name the same command. Adding a name twice
        // replaces the earlier callback and description.
        commands[name.ToLowerInvariant()] = new Command { callback = callback, description = description };
    }

    public static void RemoveCallback(string name)
    {
        commands.Remove(name.ToLowerInvariant());
    }

    void Update()
    {
        // Only the object that Initialize registered reads keys; any other GameConsole does
        // nothing here.
        if (!isOpen || instance != this)
            return;

        foreach (char c in Input.inputString)
        {
            if (c == '\b')
            {
                // A backspace on empty input is ignored.
                if (currentInput.Length > 0)
                    currentInput = currentInput.Substring(0, currentInput.Length - 1);
            }
            else if (c == '\n' || c == '\r')
            {
                string line = currentInput;
                // The input is cleared before Run, so the next line starts empty even if the
                // command throws something other than FormatException, which Run does not catch.
                currentInput = string.Empty;
                Run(line);
            }
            else if (!char.IsControl(c))
            {
                currentInput += c;
            }
        }

        // Escape is checked after the typed characters, so text typed in the same frame stays in
        // currentInput when the console closes. OpenConsole clears it.
        if (Input.GetKeyDown(KeyCode.Escape))
            CloseConsole();

        RefreshInput();
    }

    void RefreshInput()
    {
        inputText.text = "> " + currentInput;
    }

    void Print(string text)
    {
        // The output is replaced rather than appended, so only the latest message shows.
        outputText.text = text;
    }

    /// <summary>
    /// Runs one typed line; unknown commands and arguments that do not fit are reported.
    /// </summary>
    public void Run(string line)
    {
        List<string> args = Split(line);
        // A blank line, or one made only of spaces, splits to nothing and is ignored without
        // logging.
        if (args.Count == 0)
            return;

        Debug.Log("> " + line);
        string name = args[0].ToLowerInvariant();
        args.RemoveAt(0);

        Command command;
        if (!commands.TryGetValue(name, out command))
        {
            Print("Unknown command: " + name);
            return;
        }

        string badArguments = "Bad arguments for " + name + ": " + command.description;
        Delegate callback = command.callback;
        try
        {
            // Checked in this order: a command taking a list gets all the arguments, whatever
            // their number. The others need exactly one argument (none for a plain Action) that
            // parses to their type, so an int command given abc reports bad arguments.
            if (callback is Action<List<string>>)
            {
                ((Action<List<string>>)callback)(args);
            }
            else if (callback is Action<string> && args.Count == 1)
            {
                ((Action<string>)callback)(args[0]);
            }
            else if (callback is Action && args.Count == 0)
            {
                ((Action)callback)();
            }
            else if (callback is Action<int> && args.Count == 1 && int.TryParse(args[0], out int intValue))
            {
                ((Action<int>)callback)(intValue);
            }
            else if (callback is Action<bool> && args.Count == 1 && TryParseBool(args[0], out bool boolValue))
            {
                ((Action<bool>)callback)(boolValue);
            }
            else
            {
                Print(badArguments);
            }
        }
        catch (FormatException)
        {
            // A command that reads its own arguments refuses those that do not fit by throwing.
            Print(badArguments);
        }
    }

    static bool TryParseBool(string text, out bool value)
    {
        text = text.ToLowerInvariant();
        // Accepts 1, true, on, 0, false and off in any case. On gives value true and returns true.
        // Yes gives value false and returns false, so Run reports bad arguments.
        value = text == "1" || text == "true" || text == "on";
        return value || text == "0" || text == "false" || text == "off";
    }

    /// <summary>
    /// A space outside quotes ends a word, and runs of spaces add nothing; quote characters toggle
    /// quoting and are dropped. For example, say "hello world" x gives say, hello world and x. ""
    /// alone gives one empty argument, because a quote by itself marks an argument.
    /// </summary>
    static List<string> Split(string line)
    {
        var args = new List<string>();
        var current = new StringBuilder();
        bool quoted = false;
        bool hasArg = false;
        foreach (char c in line)
        {
            if (c == '"')
            {
                quoted = !quoted;
                hasArg = true;
            }
            else if (c == ' ' && !quoted)
            {
                if (hasArg)
                    args.Add(current.ToString());
                current.Clear();
                hasArg = false;
            }
            else
            {
                current.Append(c);
                hasArg = true;
            }
        }
        if (hasArg)
            args.Add(current.ToString());
        return args;
    }

    void PrintHelp()
    {
        var help = new StringBuilder();
        // Commands are listed in the dictionary's enumeration order, which is not sorted.
        foreach (var command in commands)
            help.AppendLine(command.Key + " - " + command.Value.description);
        // TrimEnd drops the newline that AppendLine leaves after the last entry.
        Print(help.ToString().TrimEnd());
    }
}
