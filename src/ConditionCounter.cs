/*
 * Counts events and compares the count with a settable condition: IsMultipleOf is true at each
 * nonzero multiple (condition 3: counts 3, 6, 9), and IsGreater is true once the count reaches the
 * condition.
 */
using UnityEngine;

public class ConditionCounter
{
	private int counter;
	private int condition;
	private bool activated;
	private string name;

	public ConditionCounter(int _condition, string _name)
	{
		name = _name;

		SetActivate(true);
		
		Reset();

        SetCondition(_condition);
    }

	public void SetActivate(bool bActivate)
	{
		activated = bActivate;	
	}
	
	public void Reset()
	{
		counter = 0;
	}
	
	public void IncreaseCount()
	{
		counter++;
	}
	
	public int Count
	{
		get { return counter; }
	}
	
	public bool IsMultipleOf()
	{
		if(counter == 0)
			return false;
		return (counter%condition == 0);
	}
	
	public bool IsGreater()
	{
		return (counter>=condition);
	}
		
	public void SetCondition(int newCondition)
	{
		condition = newCondition;
	}
}
