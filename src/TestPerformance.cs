/*
 * Plain data holders. PerformanceCounter keeps the count and summed value the Profiler adds to,
 * PerformanceBlock holds one open timed section, and TestObject holds eight ints.
 */
using UnityEngine;

public class TestObject
{
	public int somefield;
	public int somefield2;
	public int somefield3;
	public int somefield4;
	public int somefield5;
	public int somefield6;
	public int somefield7;
	public int somefield8;	
}

public class PerformanceCounter
{
	public int count;
	public float value;
	
	public virtual void Clear() {
		count = 0;
		value = 0;
	}
}

public class PerformanceBlock
{
	public PerformanceCounterType type;
	public int		depth;
	public float	startTime;
}
