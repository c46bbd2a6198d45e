// Stand-in for NGUI (Tasharen's UI toolkit): a method of a behaviour called by name, with parameters read when it runs.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;
        object mValue;

        public Parameter() { }
        public Parameter(UnityEngine.Object obj, string field)
        {
            this.obj = obj;
            this.field = field;
        }

        // The named field or property of obj at call time; obj itself when there is no name or no such member
        // (the game names "player" on PlayerName, which has none).
        public object value
        {
            get
            {
                if (mValue != null) return mValue;
                if (obj == null) return null;
                if (string.IsNullOrEmpty(this.field)) return obj;
                Type type = obj.GetType();
                FieldInfo f = type.GetField(this.field, Flags);
                if (f != null) return f.GetValue(obj);
                PropertyInfo p = type.GetProperty(this.field, Flags);
                return p != null ? p.GetValue(obj, null) : obj;
            }
            set { mValue = value; }
        }
    }

    public MonoBehaviour target;
    public string methodName;
    public Parameter[] parameters;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
        MethodInfo m = Method();
        int count = m != null ? m.GetParameters().Length : 0;
        parameters = new Parameter[count];
        for (int i = 0; i < count; i++) parameters[i] = new Parameter();
    }

    MethodInfo Method()
    {
        if (target == null || string.IsNullOrEmpty(methodName)) return null;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
                if (m.Name == methodName) return m;
        }
        return null;
    }

    public bool Execute()
    {
        MethodInfo m = Method();
        if (m == null) return false;
        ParameterInfo[] infos = m.GetParameters();
        object[] args = new object[infos.Length];
        for (int i = 0; i < args.Length; i++)
        {
            object v = parameters != null && i < parameters.Length && parameters[i] != null ? parameters[i].value : null;
            if (v == null && infos[i].ParameterType.IsValueType) v = Activator.CreateInstance(infos[i].ParameterType);
            args[i] = v;
        }
        try
        {
            m.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    // Delegates whose target is destroyed or disabled are skipped; the list may change while it runs.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; i++)
        {
            EventDelegate del = list[i];
            if (del != null && del.target != null && del.target.enabled) del.Execute();
        }
    }
}
