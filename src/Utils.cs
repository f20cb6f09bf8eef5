/*
 * Random helpers built on UnityEngine.Random.
 */
using UnityEngine;
using System.Collections.Generic;

public class Utils
{
	public static void Shuffle<T>(T[] array)
	{
		for (int n = 0; n < array.Length; n++)
		{
			T tmp = array[n];
			// Picks from n..end inclusive, a Fisher–Yates shuffle.
			int r = RandomRange(n, array.Length - 1);
			array[n] = array[r];
			array[r] = tmp;
		}
	}
	public static void Shuffle<T>(List<T> array)
	{
		for (int n = 0; n < array.Count; n++)
		{
			T tmp = array[n];
			int r = RandomRange(n, array.Count - 1);
			array[n] = array[r];
			array[r] = tmp;
		}
	}
	public static int RandomPosi(float v)
	{
		// For v in [0,1], returns 1 with chance about v. For example, v=0.3 gives 1 when value ≥
		// 0.7.
		return (int)(UnityEngine.Random.value + v);
	}
	
	public static int RandomRange(int min, int max)
	{
		if (min == max)
			return min;
		
		// Random.value can equal 1, which gives max+1, so the next line clamps it.
		int result =  (int)(UnityEngine.Random.value * (max - min + 1)) + min;
		if (result > max)
			result = max;
		return result;
	}
	
	public static int RandomItem(float[] items)
	{
		float sum = 0;
		foreach (float v in items)
		{
			sum += v;
		}
		
		float current = UnityEngine.Random.Range(0, sum);
		for (int n = 0; n < items.Length; n++)
		{
			current -= items[n];
			if (current < 0)
				return n;
		}
		// Reached when no index is chosen, as with an empty array.
		return 0;
	}
	
	public static T Random<T>(T[] objs)
	{
		return objs[RandomRange(0, objs.Length-1)];
	}
	
	public static T Random<T>(List<T> objs)
	{
		return objs[RandomRange(0, objs.Count-1)];
	}
}
