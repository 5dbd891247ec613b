/*
 * Checks Wave and WaveManager through the Engine frame loop. Each test makes a new Engine before
 * building objects, builds waves with MakeWave and steps frames by hand. The asserts pin down how
 * far a wave travels and how its height eases in. They also cover how two meeting waves resolve,
 * both under a WaveManager and through box-collider triggers, and the red boxes the manager prints
 * when gizmos are drawn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class WaveTests {
    /// <summary>
    /// Call only after a new Engine, because the GameObject constructor joins whichever Engine was
    /// made last on this thread.
    /// </summary>
    static Wave MakeWave(float x, int direction, float height, bool collider = false) {
        var gameObject = new GameObject();
        gameObject.transform.position = new Vector3(x, 0);
        gameObject.transform.localScale = new Vector3(1, height, 1);
        if (collider) gameObject.AddComponent<BoxCollider2D>();
        var wave = gameObject.AddComponent<Wave>();
        wave.direction = direction;
        return wave;
    }

    [Fact]
    public void WaveTravelsAndEasesUpToItsHeight() {
        var engine = new Engine();
        var wave = MakeWave(2, -1, 3);
        for (int frame = 1; frame <= 3; frame++) {
            engine.Frame(0.1f);
            // At 0.1 s a frame the asserts expect 0.8 units of travel each frame, so x reads 1.2,
            // 0.4 and -0.4. The scale, set to 3 by MakeWave, is expected at 0.3, 0.57 and 0.813,
            // closing a tenth of the gap to 3 each frame.
            Assert.Equal(2 - 0.8 * frame, wave.transform.position.x, 4);
            Assert.Equal(3 * (1 - Math.Pow(0.9, frame)), wave.transform.localScale.y, 4);
        }
    }

    // A right-mover followed in waves by a left-mover, run for 10 frames: long enough to cross from a gap of 1.
    static (List<Wave> waves, Wave right, Wave left) Managed(float rightHeight, float leftHeight, float gap) {
        var engine = new Engine();
        var (right, left) = (MakeWave(0, 1, rightHeight), MakeWave(gap, -1, leftHeight));
        var manager = new GameObject().AddComponent<WaveManager>();
        manager.waves.AddRange(new[] { right, left });
        for (int frame = 0; frame < 10; frame++) engine.Frame(0.01f);
        return (manager.waves, right, left);
    }

    [Fact]
    public void ManagedWavesMeet() {
        // The surviving right-mover is then last in the list, with no neighbour, for the frames left.
        var (waves, right, left) = Managed(3, 1, 1);
        // With heights 3 and 1 the lower left-mover is destroyed, and the right-mover keeps 3 - 1
        // = 2 as both height and initialHeight.
        Assert.Equal(new[] { right }, waves);
        Assert.False(left);
        Assert.Equal((2f, 2f), (right.height, right.initialHeight));

        (waves, right, left) = Managed(2, 2, 1);
        // Equal heights cancel: both waves are destroyed and the manager's list ends empty.
        Assert.Empty(waves);
        Assert.False(right);
        Assert.False(left);

        (waves, right, left) = Managed(1, 3, 1);
        Assert.Equal(new[] { left }, waves);
        Assert.False(right);
        Assert.Equal((2f, 2f), (left.height, left.initialHeight));

        (waves, right, left) = Managed(3, 1, 10);
        // With a gap of 10, ten frames are expected to be too few to meet, so the heights stay 3
        // and 1.
        Assert.Equal((3f, 1f), (right.height, left.height));
    }

    [Fact]
    public void WavesMeetByTrigger() {
        var engine = new Engine();
        // The higher wave, made first, is messaged first.
        var (high, low) = (MakeWave(0, 1, 2, true), MakeWave(3, -1, 1, true));
        while (high.transform.position.x < low.transform.position.x) engine.Frame(0.01f);
        // The lower wave ends with its collider disabled, its scale between 0 and 0.2, and itself
        // destroyed, while the higher one keeps 2 - 1 = 1.
        Assert.False(low.GetComponent<BoxCollider2D>().enabled);
        Assert.InRange(low.transform.localScale.y, 0f, 0.2f);
        Assert.False(low);
        Assert.Equal(1, high.height);

        // Set overlapping, going the same way.
        engine = new Engine();
        high = MakeWave(0, 1, 3, true);
        low = MakeWave(0.5f, 1, 1, true);
        engine.Frame(0.01f);
        engine.Frame(0.01f);
        // Going the same way, the heights add, 3 + 1 = 4, and the lower wave is destroyed.
        Assert.Equal(4, high.height);
        Assert.False(low);

        engine = new Engine();
        var (first, second) = (MakeWave(0, 1, 2, true), MakeWave(3, -1, 2, true));
        for (int frame = 0; frame < 40; frame++) engine.Frame(0.01f);
        // Equal heights meeting by trigger are expected to leave both waves at height 2 with both
        // colliders still enabled, unlike equal heights under the manager.
        Assert.Equal((2f, 2f), (first.height, second.height));
        Assert.True(first.GetComponent<BoxCollider2D>().enabled && second.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void ManagerDrawsARedBoxAWave() {
        var engine = new Engine();
        var manager = new GameObject().AddComponent<WaveManager>();
        manager.waves.AddRange(new[] { MakeWave(0, 1, 1), MakeWave(5, -1, 2) });
        var drawn = new StringWriter();
        // Console output is redirected so the lines DrawWireCube prints can be compared as a
        // string.
        Console.SetOut(drawn);
        // No Frame has run, so OnDrawGizmos is the only script message sent. Each wave gives one
        // red box at its position, and both boxes have size (4, 1, 0) though the wave heights
        // differ.
        engine.DrawGizmos();
        var size = new Vector3(4, 1);
        Assert.Equal($"{Color.red} {new Vector3(0, 0)} {size}\n{Color.red} {new Vector3(5, 0)} {size}\n", drawn.ToString());
    }
}
