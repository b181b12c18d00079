/*
 * A persistent singleton that captures Unity Error and Exception log messages, with timestamps,
 * into a list capped at ten entries. GetAllLoggedErrors returns the entries from the last five
 * minutes, newest first, separated by blank lines, or an empty string when there are none.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ErrorLogger : MonoBehaviour
{
    public static ErrorLogger Instance { get; private set; }

    private List<Tuple<string, DateTime>> errorList = new List<Tuple<string, DateTime>>();
    private readonly TimeSpan maxAge = TimeSpan.FromMinutes(5);  // Errors will only be within last 5 minutes
    private const int maxErrors = 10;  // We'll keep a maximum of 10 errors

    private void Awake()
    {
        // A second instance destroys itself, so the first one survives scene loads and receives
        // messages alone.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        // The subscription is paired with the removal in OnDisable, so a disabled logger captures
        // nothing.
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    public void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            string fullErrorLog = $"{DateTime.Now}: {logString}\n{stackTrace}";
            errorList.Add(new Tuple<string, DateTime>(fullErrorLog, DateTime.Now));
            // Adding an eleventh entry drops the oldest, keeping at most 10.
            if (errorList.Count > maxErrors)
            {
                errorList.RemoveAt(0);
            }
        }
    }

    public string GetAllLoggedErrors()
    {
        DateTime now = DateTime.Now;
        List<string> recentErrors = new List<string>();
        foreach (var error in errorList)
        {
            // Example: of ten stored errors, if three are older than five minutes, the remaining
            // seven are returned.
            if (now - error.Item2 <= maxAge)  // Only include errors younger than maxAge
            {
                recentErrors.Add(error.Item1);
            }
        }
        recentErrors.Reverse();  // Reverse the list to display the latest errors first
        return recentErrors.Count > 0 ? string.Join("\n\n", recentErrors) : "";
    }
}
