/*
 * Checks that CoroutineQueue starts a queued coroutine only after the previous one has ended, by
 * stepping engine frames. Also checks that the array Union and Except helpers keep each value
 * once, in first-seen order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoroutineQueueTests
{
	class Runner : MonoBehaviour { }

	static IEnumerator Step(List<string> log, string name, float seconds)
	{
		log.Add(name + " start");
		yield return new WaitForSeconds(seconds);
		log.Add(name + " end");
	}

	[Fact]
	public void QueuedCoroutinesRunOneAfterAnother()
	{
		EngineHost.Reset();
		var runner = new GameObject("runner").AddComponent<Runner>();
		var queue = new CoroutineQueue(runner);
		var log = new List<string>();
		queue.AddCoroutine(Step(log, "a", 1f));
		queue.AddCoroutine(Step(log, "b", 1f));
		// The test expects a's one-second wait to outlast these thirty frames, so b must not have
		// started yet.
		for (int i = 0; i < 30; i++) EngineHost.RunFrame();
		Assert.Equal(new[] { "a start" }, log);
		for (int i = 0; i < 120; i++) EngineHost.RunFrame();
		Assert.Equal(new[] { "a start", "a end", "b start", "b end" }, log);
	}

	[Fact]
	public void ArrayUnionKeepsEachValueOnce()
	{
		// Union drops the repeated 2 and the 1 already present, so {1,2,2} with {3,1} gives 1,2,3;
		// Except removes 1 and 3, leaving 2.
		Assert.Equal(new[] { 1, 2, 3 }, new[] { 1, 2, 2 }.Union(new[] { 3, 1 }));
		Assert.Equal(new[] { 2 }, new[] { 1, 2, 3 }.Except(new List<int> { 1, 3 }));
	}
}
