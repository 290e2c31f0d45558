using System;
using UnityEngine;
/// <summary>
/// Value set for gages.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class ValueSet 
{	
	protected float _currentValue;
	public float startValue;
	public float minValue;
	public float maxValue;
	public EventArgs e;
	[HideInInspector]
	public string readOut = string.Empty;
	
	public ValueSet()
	{
	}
	
	public ValueSet(float _minValue, float _maxValue)
	{
		minValue = _minValue;
		maxValue = _maxValue;
	}
	
	public ValueSet(float _minValue, float _maxValue, float _startValue)
	{
		minValue = _minValue;
		maxValue = _maxValue;
		startValue = _startValue;
	}
	
    //////////////////////////////////////////////
    // Handle Events
    //////////////////////////////////////////////
    // Declare new delegate type.
    public delegate void ValuesChangedHandle(ValueSet valueSet, EventArgs e);

    // Declare the ValueChanged event.
    public event ValueSet.ValuesChangedHandle ValueChanged;

    //////////////////////////////////////////////
    // The value
    //////////////////////////////////////////////
    #region GET SET VALUE
    public float currentValue
    {
        get { return _currentValue; }

        set
        {
            // return if value is identical
            if (Mathf.Approximately(_currentValue, value)) return;
            // Clamp to boundaries
            _currentValue = Mathf.Clamp(value,minValue,maxValue);
            execCalculation();
		
			// Throw the event
			if (ValueChanged != null)
			{
				// e is passed as stored and stays null unless it was assigned.
				ValueChanged(this, e );
			}
        }
    }
    #endregion GET SET VALUE

    /// <summary>
    /// With false, the start value is stored without clamping, recalculation or event.
    /// </summary>
    virtual public void setStartToCurrent(bool execSetValue=true)
    {
		if (execSetValue)
        	currentValue = startValue;
		else
			_currentValue = startValue;
    }
	
	/// <summary>
	/// Skips clamping, execCalculation and the event. Call CheckBoundaries afterwards if the bounds
	/// must hold.
	/// </summary>
	virtual public void OverrideCurrentValue(float cValue)
	{
		_currentValue = cValue;
	}
	// calc the value for this class
	virtual public void execCalculation(){}
	
	// override for calc with last value
	virtual public void execCalculation(float lastValue){}

	
	// This is for setting the value from xml settings file, where unity
	// changes the min and max depending on the value that was loaded!
	virtual public void CheckBoundaries()
	{
		if (_currentValue>maxValue || _currentValue<minValue)
		{
			_currentValue = Mathf.Clamp(_currentValue,minValue,maxValue);
			execCalculation();
			
			// Throw the event
			if (ValueChanged != null)
			{
				ValueChanged(this, e );
			}
		}
	}
	
}
