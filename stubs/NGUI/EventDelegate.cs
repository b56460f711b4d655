// Stand-in for NGUI's EventDelegate: a callback, or a method on a MonoBehaviour called by name with fixed arguments.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	// One argument of a method called by name; the scene code sets its value.
	public class Parameter
	{
		public object value;
	}

	const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters = new Parameter[0];
	Callback m_Callback;

	public EventDelegate(Callback call)
	{
		m_Callback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
		MethodInfo method = target.GetType().GetMethod(methodName, kFlags);
		parameters = new Parameter[method.GetParameters().Length];
		for (int i = 0; i < parameters.Length; i++)
			parameters[i] = new Parameter();
	}

	public void Execute()
	{
		if (m_Callback != null)
		{
			m_Callback();
			return;
		}
		if (target == null)
			return;
		MethodInfo method = target.GetType().GetMethod(methodName, kFlags);
		ParameterInfo[] infos = method.GetParameters();
		object[] args = new object[infos.Length];
		for (int i = 0; i < args.Length; i++)
		{
			object value = parameters[i].value;
			args[i] = value == null && infos[i].ParameterType.IsValueType ? System.Activator.CreateInstance(infos[i].ParameterType) : value;
		}
		method.Invoke(target, args);
	}

	// Runs a copy of the list, so handlers may change it.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null)
				del.Execute();
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = list.Find(d => d.m_Callback == callback);
		if (del == null)
		{
			del = new EventDelegate(callback);
			list.Add(del);
		}
		return del;
	}
}
