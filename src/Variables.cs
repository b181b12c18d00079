/*
 * Keeps a scene-wide registry of named integer and string variables, reached through the static
 * instance set in Awake. Reads look an id up without creating it, while every write goes through
 * GetOrCreateVariable so a missing id is added first. Integer writes funnel into
 * Variable.SetValue, which notifies Events and the variable trackers UI. Variables flagged as
 * counters are decremented once per second by TickCounters, which raises OnCounterHitZero when one
 * reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class Variables : MonoBehaviour
{
    public static Variables instance;
    [System.Serializable]
    public class Variable
    {
        public string id, valueString = "";
        public int value;
        public bool isCounter;

        public int GetValueInt()
        {
            return value;
        }
        public string GetValueString()
        {
            return valueString;
        }
        public void IncreaseValueInt()
        {
            int newValue = value;
            newValue++;
            SetValue(newValue);
        }
        public void DecreaseValueInt()
        {
            int newValue = value;
            newValue--;
            SetValue(newValue);
        }
        /// <summary>
        /// A negative howmuch raises the value, e.g. DecreaseValueInt(-2) on 5 gives 7.
        /// </summary>
        public void DecreaseValueInt(int howmuch)
        {
            int newValue = value;
            newValue -= howmuch;
            SetValue(newValue);
        }

        /// <summary>
        /// Every integer change, counter ticks included, passes through here so events and trackers
        /// see it; string writes do not notify anyone.
        /// </summary>
        public void SetValue(int i)
        {
            value = i;
            Events.instance.TriggerVarUpdated(id, value);
            UI_VariableTrackers.instance.UpdateVariable(id);
        }
        public void SetValueString(string i)
        {
            valueString = i;
        }
    }
    public class UniqueNpcVariable
    {
        public int uniqueId;
    }
    public List<Variable> variables = new List<Variable>();
    public List<Variable> counters = new List<Variable>();

    public delegate void Deleg(string id);
    public Deleg OnCounterHitZero;

    void Awake()
    {
        instance = this;
    }

    public Variable GetOrCreateVariable(string id)
    {
        Variable var = GetVariable(id);
        if(var == null)
        {
            var = new Variable();
            var.SetValue(0);
            var.id = id;
            variables.Add(var);
        }
        return var;
    }
    /// <summary>
    /// Linear scan that returns the first entry whose id matches and skips null slots; gives null
    /// when nothing matches.
    /// </summary>
    public Variable GetVariable(string id)
    {
        foreach (Variable var in variables)
        {
            if (var != null && var.id == id)
            {
                return var;
            }
        }
        return null;
    }
    public string GetVarStringValue(string varId)
    {
        Variable newVar = GetVariable(varId);
        if(newVar != null)
        {
            return newVar.GetValueString();
        }
        return "";
    }
    /// <summary>
    /// A missing id reads as 0 and is not created; GetVarStringValue likewise gives an empty
    /// string.
    /// </summary>
    public int GetVarIntValue(string varId)
    {
        int resultInt = 0;
        Variable newVar = GetVariable(varId);
        if (newVar != null)
        {
            resultInt = newVar.GetValueInt();
        }
        return resultInt;
    }
    /// <summary>
    /// An unknown id is created at 0 first, so the first call leaves it at 1.
    /// </summary>
    public void IncreaseVarInt(string id)
    {
        GetOrCreateVariable(id).IncreaseValueInt();
    }
    public void DecreaseVarInt(string id)
    {
        GetOrCreateVariable(id).DecreaseValueInt();
    }
    public void DecreaseVarInt(string id, int howmuch)
    {
        GetOrCreateVariable(id).DecreaseValueInt(howmuch);
    }
    public void SetVarString(string id, string value)
    {
        GetOrCreateVariable(id).SetValueString(value);
    }
    /// <summary>
    /// This form passes false, so calling it on an existing counter clears isCounter and stops its
    /// ticking.
    /// </summary>
    public void SetVarInt(string id, int value)
    {
        SetVarInt(id, value, false);
    }
    public void SetVarInt(string id, int value, bool isCounter)
    {
        Variable newVar = GetOrCreateVariable(id);
        newVar.isCounter = isCounter;
        newVar.SetValue(value);
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    void Start()
    {
        // Ticks begin one second after Start and repeat every second.
        InvokeRepeating("TickCounters", 1, 1);
    }
    /// <summary>
    /// A counter set to 3 reads 2, 1, then 0 over three ticks, and the event fires on the third;
    /// counters at 0 or below are skipped and do not fire again until set above zero.
    /// </summary>
    void TickCounters()
    {
        foreach(Variable var in variables)
        {
            if (var.isCounter)
            {
                if (var.value > 0)
                {
                    var.SetValue(var.value - 1);
                    if (var.value <= 0 && OnCounterHitZero != null)
                    {
                        OnCounterHitZero(var.id);
                    }
                }
            }
        }
    }
}
