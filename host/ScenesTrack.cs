// Console host standing in for the engine's scenes and player: the track of the game scene (scenery, obstacle segments, coins).
using Collectables;
using Data;
using LevelHandler;
using Obstacles;
using UnityEngine;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// Shorthands for the two difficulties the track uses.
    /// </summary>
    const GameController.DifficultySettings Easy = GameController.DifficultySettings.Easy;
    const GameController.DifficultySettings Medium = GameController.DifficultySettings.Medium;

    /// <summary>
    /// New instances are made on each build of the scene. BuildObstacles fills these fields and
    /// BuildCoins reads them afterwards in the same build.
    /// </summary>
    static CoinData_SO _lane0, _lane1, _lane2, _sides, _arc, _after;

    static void BuildWorld()
    {
        var wh = Obj("WorldHandler").AddComponent<WorldHandler>();
        wh.EarlySegments = new WorldSegment[5];
        wh.MedSegments = new WorldSegment[5];
        // For i 0 to 4 the blocks are EarlyBlock0 to EarlyBlock4. For i 5 to 9, i % 5 gives
        // MedBlock0 to MedBlock4, stored at index i - 5.
        for (int i = 0; i < 10; i++)
        {
            bool early = i < 5;
            var go = Obj((early ? "EarlyBlock" : "MedBlock") + i % 5, wh.transform);
            go.SetActive(false);
            var ws = go.AddComponent<WorldSegment>();
            ws.Difficulty = early ? Easy : Medium;
            // Two blast points, at (-5,0,-5) and (5,0,5) within the block.
            ws.ExplosionPositions = new[] { Obj("BlastLeft", go.transform, -5f, 0f, -5f).transform, Obj("BlastRight", go.transform, 5f, 0f, 5f).transform };
            if (early) wh.EarlySegments[i] = ws;
            else wh.MedSegments[i - 5] = ws;
        }
    }

    // Rows of a pattern lie 3 apart from z -10 (rows 0..9); a run fills rows from..to of a lane at a height.
    static CoinData_SO Pattern(params (int lane, int from, int to, int height)[] runs)
    {
        var p = ScriptableObject.CreateInstance<CoinData_SO>();
        foreach (var r in runs)
        {
            // Rows from..to are inclusive, and a later run overwrites an overlapping cell. For
            // example, run (1,3,4,2) sets rows 3 and 4 of lane 1, at z -1 and 2, to height 2.
            for (int row = r.from; row <= r.to; row++)
            {
                p.Positions[r.lane, row] = true;
                p.VerticalPositions[r.lane, row] = r.height;
            }
        }
        return p;
    }

    static void BuildObstacles()
    {
        // Rows 0 to 7 run from z -10 to 11.
        _lane0 = Pattern((0, 0, 7, 0));
        _lane1 = Pattern((1, 0, 7, 0));
        _lane2 = Pattern((2, 0, 7, 0));
        _sides = Pattern((0, 1, 5, 0), (2, 1, 5, 0));
        // Over a truck at z 0: only a jump reaches the high coins.
        _arc = Pattern((1, 1, 1, 0), (1, 2, 2, 1), (1, 3, 4, 2), (1, 5, 5, 1), (1, 6, 6, 0));
        // Rows 5 to 9 run from z 5 to 17, after any obstacle placed at z 0.
        _after = Pattern((1, 5, 9, 0));

        var oh = Obj("ObstacleHandler").AddComponent<ObstacleHandler>();
        var t = oh.transform;
        // Used with the middle-lane coins and holds no obstacles.
        oh.EmptySegment = Seg("EmptySegment", t, Easy, _lane1);

        var e = new Segment[11];
        // Tutorial order is 3, 0, 8, 5, 10, 9, 7, 2, 1, ...: a truck to dodge, trucks to jump, ..., barriers to slide under.
        e[3] = Seg("Easy3", t, Easy, _sides);
        // Lane 1 is x 0. The truck's box spans z 1.5 to 4.5, and its ShouldJump box is at z -4.
        Truck(e[3], 1, 3f);
        Direction(e[3], 1, 9f, false);
        e[0] = Seg("Easy0", t, Easy, _arc);
        // Trucks fill all three lanes at z 0, so no lane change passes them.
        Truck(e[0], 0, 0f);
        Truck(e[0], 1, 0f);
        Truck(e[0], 2, 0f);
        // Placed 9 ahead of the trucks, with a box 3 wide that covers all three lanes (x -1.5 to
        // 1.5).
        Trigger<JumpTutorialTrigger>("JumpTutorial", e[0].transform, V(0f, 0f, -9f), V(0f, 1f, 0f), V(3f, 2f, 1f));
        e[8] = Seg("Easy8", t, Easy, _lane1);
        Truck(e[8], 0, -3f);
        Barrier(e[8], 2, 6f);
        LetterSpot(e[8], 1, 8f);
        // Ninth in the order, so the first play reaches distance 22 (early zombies) before the tutorial ends.
        e[1] = Seg("Easy1", t, Easy, _after);
        // Barriers fill all three lanes, so only a slide passes.
        Barrier(e[1], 0, 0f);
        Barrier(e[1], 1, 0f);
        Barrier(e[1], 2, 0f);
        var slideTutorial = Trigger<SlideTutorialTrigger>("SlideTutorial", e[1].transform, V(0f, 0f, -9f), V(0f, 1f, 0f), V(3f, 2f, 1f));
        // The arrows sit at x -1 and 1 relative to the trigger.
        slideTutorial.LeftArrow = Obj("SlideArrowLeft", slideTutorial.transform, -1f);
        slideTutorial.RightArrow = Obj("SlideArrowRight", slideTutorial.transform, 1f);
        e[2] = Seg("Easy2", t, Easy, _sides);
        Barrier(e[2], 1, 0f);
        SfxTrigger(e[2], 0, 5f);
        e[4] = Seg("Easy4", t, Easy, _lane1);
        Truck(e[4], 0, 0f);
        Truck(e[4], 2, 0f);
        // This trigger spans all three lanes at z -5.
        Trigger<Effects.SmokeTrigger>("Smoke", e[4].transform, V(0f, 0f, -5f), V(0f, 1f, 0f), V(3f, 2f, 1f));
        LetterSpot(e[4], 1, 8f);
        e[5] = Seg("Easy5", t, Easy, _lane1);
        Barrier(e[5], 0, -4f);
        Truck(e[5], 2, 4f);
        ParticleTrigger(e[5], 1, 0f);
        Direction(e[5], 2, 10f, true);
        e[6] = Seg("Easy6", t, Easy, _lane0);
        Barrier(e[6], 1, 0f);
        Barrier(e[6], 2, 0f);
        LetterSpot(e[6], 0, 6f);
        e[7] = Seg("Easy7", t, Easy, _lane0);
        Truck(e[7], 2, -6f);
        Truck(e[7], 1, 6f);
        Direction(e[7], 1, 10f, false);
        e[9] = Seg("Easy9", t, Easy, _lane2);
        Truck(e[9], 1, 0f);
        Barrier(e[9], 0, 0f);
        LetterSpot(e[9], 2, 5f);
        e[10] = Seg("Easy10", t, Easy, _lane1);
        Barrier(e[10], 2, -3f);
        Truck(e[10], 0, 5f);
        SfxTrigger(e[10], 1, 0f);
        // Every index from 0 to 10 has been filled.
        oh.EasySegmentStorage = e;

        var m = new Segment[6];
        m[0] = Seg("Medium0", t, Medium, _after);
        Truck(m[0], 0, 0f);
        Truck(m[0], 1, 0f);
        Barrier(m[0], 2, 0f);
        m[1] = Seg("Medium1", t, Medium, _sides);
        Barrier(m[1], 0, -4f);
        Barrier(m[1], 2, -4f);
        Truck(m[1], 1, 6f);
        ParticleTrigger(m[1], 0, 8f);
        m[2] = Seg("Medium2", t, Medium, _lane1);
        Truck(m[2], 0, -5f);
        Barrier(m[2], 1, 0f);
        Truck(m[2], 2, 5f);
        LetterSpot(m[2], 1, 10f);
        m[3] = Seg("Medium3", t, Medium, _lane0);
        Truck(m[3], 1, -4f);
        Barrier(m[3], 2, -4f);
        Truck(m[3], 2, 8f);
        m[4] = Seg("Medium4", t, Medium, _lane2);
        Barrier(m[4], 0, -6f);
        Barrier(m[4], 1, -6f);
        Truck(m[4], 0, 6f);
        Direction(m[4], 1, 10f, false);
        m[5] = Seg("Medium5", t, Medium, _arc);
        Truck(m[5], 1, 0f);
        Barrier(m[5], 0, 0f);
        Barrier(m[5], 2, 0f);
        SfxTrigger(m[5], 0, -8f);
        // At least five, so the four visible tiles always leave one free once the easy ones are gone.
        oh.MediumSegmentStorage = m;
    }

    // An inactive template, 30 long, its content at local z -12..12 and lanes x -1, 0, 1.
    static Segment Seg(string name, Transform parent, GameController.DifficultySettings difficulty, CoinData_SO pattern)
    {
        var go = Obj(name, parent);
        go.SetActive(false);
        var s = go.AddComponent<Segment>();
        s.Difficulty = difficulty;
        // Each segment holds exactly one pattern.
        s.PatternStorage = new[] { pattern };
        // The letter position starts at the segment's origin until LetterSpot moves it.
        s.LetterPosition = Obj("LetterPosition", go.transform).transform;
        return s;
    }

    // Kills a running player (below 1 high) and is cleared by a jump begun 4..14 ahead of it.
    static void Truck(Segment s, int lane, float z)
    {
        // The truck's box spans y 0 to 1 and 3 along z, centred on z. The ShouldJump box is 7
        // ahead of it and spans z - 7.5 to z - 6.5. Either obstacle marks its lane in column 0 of
        // BlockedLanes.
        Trigger<JumpCollider>("Truck", s.transform, V(lane - 1f, 0f, z), V(0f, 0.5f, 0f), V(0.8f, 1f, 3f));
        Trigger<ShouldJumpTrigger>("ShouldJump", s.transform, V(lane - 1f, 0f, z - 7f), V(0f, 0.8f, 0f), V(0.8f, 1.6f, 1f));
        s.BlockedLanes[lane, 0] = true;
    }

    // Head height: trips a running player (1.6 high), passed by a sliding one (0.6 high).
    static void Barrier(Segment s, int lane, float z)
    {
        float x = lane - 1f;
        // The barrier's box spans y 0.9 to 2.0, so it meets the running box (0 to 1.6) but not the
        // sliding one (0 to 0.6). The GoFaster and GoSlower boxes just before and after it span y
        // 0 to 0.6, so they meet the sliding box. ShouldSlide is 6 ahead.
        Trigger<SlideCollider>("Barrier", s.transform, V(x, 0f, z), V(0f, 1.45f, 0f), V(0.8f, 1.1f, 0.6f));
        Trigger<GoFasterCollider>("GoFaster", s.transform, V(x, 0f, z - 0.2f), V(0f, 0.3f, 0f), V(0.8f, 0.6f, 0.6f));
        Trigger<GoSlowerCollider>("GoSlower", s.transform, V(x, 0f, z + 0.6f), V(0f, 0.3f, 0f), V(0.8f, 0.6f, 0.6f));
        Trigger<ShouldTriggerSlide>("ShouldSlide", s.transform, V(x, 0f, z - 6f), V(0f, 0.8f, 0f), V(0.8f, 1.6f, 1f));
        s.BlockedLanes[lane, 0] = true;
    }

    static void Direction(Segment s, int lane, float z, bool left)
    {
        var d = Trigger<ZombieDirectionColider>("ZombieDirection", s.transform, V(lane - 1f, 0f, z), V(0f, 0.8f, 0f), V(0.8f, 1.6f, 1f));
        // The flag set here is the only difference between direction triggers.
        d.ShouldMoveLeft = left;
    }

    static void SfxTrigger(Segment s, int lane, float z)
    {
        var sfx = Trigger<SFXTriggerCollider>("SFXTrigger", s.transform, V(lane - 1f, 0f, z), V(0f, 0.8f, 0f), V(0.8f, 1.6f, 1f));
        // Each trigger gets its own 2-second CarAlarm source.
        sfx.SFX = Source(sfx.gameObject, "CarAlarm", 2f);
    }

    static void ParticleTrigger(Segment s, int lane, float z)
    {
        var p = Trigger<ParticleTriggerColliders>("ParticleTrigger", s.transform, V(lane - 1f, 0f, z), V(0f, 0.8f, 0f), V(0.8f, 1.6f, 1f));
        p.PFX = Particles("Sparks", p.transform);
    }

    static void LetterSpot(Segment s, int lane, float z)
    {
        // Marks the lane and moves the segment's single letter position along z; a second call on
        // the same segment would overwrite that z.
        s.LetterPositionX[lane, 0] = true;
        s.LetterPosition.localPosition = V(0f, 0f, z);
    }

    static void BuildCoins()
    {
        var ch = Obj("CoinHandler").AddComponent<CoinHandler>();
        var t = ch.transform;
        // This source sits on the handler's own object and is kept in no field.
        Source(ch.gameObject, "LetterSFX");

        var coin = Obj("Coin", t);
        coin.SetActive(false);
        // The coin is built inactive with a 0.5 cube trigger.
        Box(coin, Vector3.zero, V(0.5f, 0.5f, 0.5f));
        ch.CoinRef = coin.AddComponent<Coin>();

        var collected = Obj("CollectedCoin", t);
        collected.SetActive(false);
        collected.AddComponent<SpriteRenderer>();
        Source(collected, "CoinSFX", 0.3f);
        ch.CollectedCoinRef = collected.AddComponent<CollectedCoin>();

        ch.LanePositions = new[] { -1f, 0f, 1f };
        ch.VerticalPositions = new[] { 0f, 1f, 2f, 3f, 4f, 5f };
        // Reads the patterns BuildObstacles made; if that had not run first, these entries would
        // be null.
        ch.CoinPatterns = new[] { _lane0, _lane1, _lane2, _sides, _arc, _after };
        // Rises from 0 to 0.5 at the midpoint and falls back to 0 at 1.
        ch.VerticalMovement = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.5f), new Keyframe(1f, 0f));

        // Letters are placed at y -1: the box reaches up over the player's.
        ch.Letters = new Letter[6];
        for (int i = 0; i < 6; i++)
        {
            var type = (CoinHandler.LetterTypes)i;
            var go = Obj("Letter" + type, t);
            // Locally the box spans y 0.75 to 2.25; placed at y -1, it spans -0.25 to 1.25 in the
            // world.
            Box(go, V(0f, 1.5f, 0f), V(0.6f, 1.5f, 0.6f));
            var letter = go.AddComponent<Letter>();
            letter.LetterType = type;
            letter.Glow = Obj("Glow", go.transform).transform;
            ch.Letters[i] = letter;
        }
    }
}
