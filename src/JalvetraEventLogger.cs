/*
 * Keeps one persistent logger that stores timestamped event lines in a list capped at 100 and can
 * return them as one block of text. The first instance survives scene loads, and later copies
 * destroy themselves.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class JalvetraEventLogger : MonoBehaviour
{
	private const int MaxEvents = 100;

	public List<string> eventLog = new List<string>();

	public static JalvetraEventLogger Instance { get; private set; }

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void AddEvent(string eventType, string eventDetails)
	{
		// Each entry reads [HH:mm:ss][type] details, for example [14:05:09][Combat] hit. Adding
		// the 101st entry drops the oldest, so at most 100 remain.
		string str = DateTime.Now.ToString("HH:mm:ss");
		string item = "[" + str + "][" + eventType + "] " + eventDetails;
		eventLog.Add(item);
		if (eventLog.Count > MaxEvents)
		{
			eventLog.RemoveAt(0);
		}
	}

	public string GetAllEvents()
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (string item in eventLog)
		{
			stringBuilder.AppendLine(item);
		}
		return stringBuilder.ToString();
	}
}
