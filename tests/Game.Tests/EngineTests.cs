using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine rules the game's scripts rest on: lifecycle order, coroutines, Unity's null.
public class EngineTests : GameTest
{
    class Probe : MonoBehaviour
    {
        public readonly List<string> Calls = new List<string>();
        void Awake() => Calls.Add("Awake");
        void OnEnable() => Calls.Add("OnEnable");
        void Start() => Calls.Add("Start");
        void Update() => Calls.Add("Update");
        void OnDisable() => Calls.Add("OnDisable");
        void OnDestroy() => Calls.Add("OnDestroy");

        public IEnumerator Wait(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Calls.Add("Waited");
        }
    }

    [Fact]
    public void LifecycleRunsInUnityOrderAndDestroyEndsTheObject()
    {
        var probe = new GameObject("p").AddComponent<Probe>();
        EngineLoop.RunFrame();
        probe.gameObject.SetActive(false);
        Object.Destroy(probe.gameObject);
        Assert.True(probe != null);
        EngineLoop.RunFrame();

        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "OnDisable", "OnDestroy" }, probe.Calls);
        Assert.True(probe == null);
    }

    [Fact]
    public void CoroutineWaitsForScaledTimeAndStopsWithItsObject()
    {
        var probe = new GameObject("p").AddComponent<Probe>();
        probe.StartCoroutine(probe.Wait(0.5f));
        EngineLoop.RunFrames(29);
        Assert.DoesNotContain("Waited", probe.Calls);
        EngineLoop.RunFrames(2);
        Assert.Contains("Waited", probe.Calls);

        probe.Calls.Clear();
        probe.StartCoroutine(probe.Wait(0.1f));
        probe.gameObject.SetActive(false);
        probe.gameObject.SetActive(true);
        EngineLoop.RunFrames(20);
        Assert.DoesNotContain("Waited", probe.Calls);
    }

    [Fact]
    public void InstantiateClonesTheTreeAndPointsInnerReferencesAtTheClone()
    {
        var root = new GameObject("root");
        var child = new GameObject("child");
        child.transform.SetParent(root.transform);
        child.transform.localPosition = new Vector3(1, 2, 3);

        GameObject copy = Object.Instantiate(root);

        Assert.Equal("root(Clone)", copy.name);
        Assert.Equal(new Vector3(1, 2, 3), copy.transform.GetChild(0).localPosition);
        Assert.NotSame(child.transform, copy.transform.GetChild(0));
    }
}
