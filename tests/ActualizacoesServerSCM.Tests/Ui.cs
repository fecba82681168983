using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the program's forms as a user would: answers its modal windows (message boxes and
/// dialogs) from a WinForms timer, and reaches the forms' private controls and handlers.
/// </summary>
static class Ui
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>The text of every message box shown, in order.</summary>
    public static readonly List<string> Messages = new List<string>();
    static readonly Queue<Action<Form>> steps = new Queue<Action<Form>>();
    static readonly HashSet<Form> seen = new HashSet<Form>();
    static Timer timer;

    /// <summary>Answers the next modal windows in order; any other message box is answered OK.</summary>
    public static void Expect(params Action<Form>[] actions)
    {
        foreach (Action<Form> a in actions) steps.Enqueue(a);
        Start();
    }

    public static void Start()
    {
        if (timer != null) return;
        timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) => Tick();
        timer.Start();
    }

    public static void Reset()
    {
        steps.Clear();
        Messages.Clear();
        Start();
    }

    static void Tick()
    {
        Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && x.Visible && !seen.Contains(x));
        if (f == null) return;
        seen.Add(f);
        bool box = IsMessageBox(f);
        if (box) Messages.Add(Get<string>(f, "msgbox_text"));
        if (steps.Count > 0) f.BeginInvoke(steps.Dequeue(), f);
        else if (box) Press(DialogResult.OK)(f);
    }

    static bool IsMessageBox(Form f) => f.GetType().Name == "MessageBoxForm";

    /// <summary>Answers the message box (or closes the dialog) with this result.</summary>
    public static Action<Form> Press(DialogResult result) => f => f.DialogResult = result;

    public static Action<Form> Ok => Press(DialogResult.OK);
    public static Action<Form> Cancel => Press(DialogResult.Cancel);

    /// <summary>Pumps messages until the condition holds or the time runs out.</summary>
    public static bool Wait(Func<bool> condition, int ms = 10000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        return true;
    }

    public static T Get<T>(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, All);
            if (f != null) return (T)f.GetValue(o);
            PropertyInfo p = t.GetProperty(name, All);
            if (p != null) return (T)p.GetValue(o);
        }
        throw new MissingMemberException(o.GetType().Name, name);
    }

    public static void Set(object o, string name, object value)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, All);
            if (f != null) { f.SetValue(o, value); return; }
        }
        throw new MissingMemberException(o.GetType().Name, name);
    }

    /// <summary>Types into a form's text box.</summary>
    public static void Type(object form, string textBox, string text) => Get<TextBox>(form, textBox).Text = text;

    /// <summary>Calls a private method; an event handler with no arguments given gets (null, EventArgs.Empty).</summary>
    public static object Call(object o, string method, params object[] args)
    {
        MethodInfo m = o.GetType().GetMethods(All).First(x => x.Name == method && (args.Length > 0 ? x.GetParameters().Length == args.Length : true));
        if (args.Length == 0 && m.GetParameters().Length == 2) args = new object[] { null, EventArgs.Empty };
        try { return m.Invoke(o, args); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    /// <summary>A click on a private button or menu item of the form, as the user makes it.</summary>
    public static void Click(object form, string name)
    {
        object c = Get<object>(form, name);
        c.GetType().GetMethod("OnClick", All, null, new[] { typeof(EventArgs) }, null).Invoke(c, new object[] { EventArgs.Empty });
    }
}
