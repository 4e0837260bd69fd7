/*
 * Collects counts and timings per PerformanceCounterType, one counter each, and logs them.
 * BeginBlock and EndBlock time a section on a stack of blocks, and the end call adds the elapsed
 * milliseconds to that type's counter. Re-entering the type already on top deepens that block
 * instead of pushing a new one, so only the outermost pair is timed. Instance lazily creates one
 * shared Profiler.
 */
using UnityEngine;
using System.Collections;

///////////////
/* Profiler */
/////////////

public class Profiler : ScriptableUtilityObject
{
	public PerformanceCounter[] counters;
	public ArrayList blocks;

	public static Profiler instance = null;
	
    public Profiler(string name)
    {
        this.name = name;
        // One slot for each PerformanceCounterType below Count.
        counters = new PerformanceCounter[(int)PerformanceCounterType.Count];
        for (int i = 0; i < counters.Length; ++i)
            counters[i] = new PerformanceCounter();
        blocks = new ArrayList(10);
    }
	
	public virtual void UpdateCount(PerformanceCounterType type) {
		// Raises the count without adding a value, which lowers the average that DumpCounter
		// reports for that type.
		counters[(int)type].count += 1;
	}
	
	public virtual void UpdateValue(PerformanceCounterType type, float amount/* ms */) {
		counters[(int)type].count += 1;
		counters[(int)type].value += amount;
	}
	
	public virtual void Clear() {
		for (int i=0; i < counters.Length; ++i) {
			counters[i].Clear();
		}
	}
	
	public virtual void Dump() {
		for (int i=0; i < counters.Length; ++i) {
			DumpCounter((PerformanceCounterType)i);
		}
	}
	
	public virtual void DumpCounter(PerformanceCounterType type) {
		PerformanceCounter counter = counters[(int)type];
		float avg = 0;
		if (counter.count > 0) {
			// Example: 30 ms over 3 updates averages 10 ms, and a zero count reports 0.
			avg = counter.value / counter.count;
		}
		Debug.Log(type + ": " + counter.count + " times " + "@ "+counter.value+" ("+avg+" avg)");
	}
	
	public virtual void BeginBlock(PerformanceCounterType type) {
		PerformanceBlock topBlock;
		if (blocks.Count > 0) {
			topBlock = (PerformanceBlock)blocks[blocks.Count-1];
			if (topBlock.type == type) {
				topBlock.depth += 1;
				return;
			}
		} 
		
		PerformanceBlock newBlock = new PerformanceBlock();
		newBlock.type = type;
		blocks.Add(newBlock);
		newBlock.startTime = Time.realtimeSinceStartup;
	}
	
	public virtual void EndBlock(PerformanceCounterType type) {
		PerformanceBlock topBlock;
		if (blocks.Count > 0) {
			topBlock = (PerformanceBlock)blocks[blocks.Count-1];
			if (topBlock.type == type && topBlock.depth > 0) {
				topBlock.depth -= 1;
				return;
			}
		} 
		
		// Begin and End calls must nest strictly, because this pops whatever block is on top, and
		// an empty stack gives index -1.
		PerformanceBlock block = (PerformanceBlock)blocks[blocks.Count-1];
		// Converts seconds to milliseconds: a start of 1.25 and a current time of 1.2625 give 12.5
		// ms.
		float diff = (Time.realtimeSinceStartup - block.startTime) * 1000f;
		UpdateValue(type, diff);
		blocks.RemoveAt(blocks.Count-1);
	}

    public static Profiler Instance()
    {
		if (instance == null)
            instance = new Profiler("Profiler");
        return instance;
    }
}
