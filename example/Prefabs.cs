using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The placeholder map, the same for every MAP_ID: flat ground at y 0 from the spawn point on, pieces along it
    /// at distances a pedalling bike (top speed 12 units a second) reaches in a few seconds, one challenge of each
    /// difficulty with two flags, a barrier, a rail two seconds' ride from the spawn point (the grind references
    /// reach it), the level's bounds and an in-game cut scene of two lines.
    /// Objectives: 3 tickets, 1 challenge, 2 stars. Only BEACH has bundled challenge references, so only its
    /// challenges offer Show Me.
    /// </summary>
    static GameObject BuildMap(MAP_ID id)
    {
        GameObject map = new GameObject(Constants.GetMapFilename(id) + " Map");
        LevelAttributes attributes = map.AddComponent<LevelAttributes>();
        attributes.mapId = id;
        map.AddComponent<LevelBounds>().bounds = new Rect(-20f, -10f, 320f, 60f);
        CutSceneInGame talk = map.AddComponent<CutSceneInGame>();
        talk.dialogueText = new[] { "Welcome to the " + Constants.GetMapTitle(id) + ", rider.", "Show me what you can do!" };
        talk.dialogueType = new[] { DIALOGUE_TYPE.NINJA, DIALOGUE_TYPE.PLAYER };
        Obj("PlayerSpawnPoint", map.transform);
        Transform items = Obj("Items", map.transform).transform;

        void Pieces<T>(string group, string name, params float[] xs) where T : CollectablePiece
        {
            Transform g = Obj(group, items).transform;
            for (int i = 0; i < xs.Length; i++)
            {
                T piece = Add<T>(name + " " + i, g, xs[i]);
                piece.id = i;
                Trigger(piece.gameObject, 1f, 2f);
                piece.gameObject.AddComponent<Renderer>();
            }
        }
        Pieces<TicketPiece>("TicketPHs", "Ticket", 10f, 25f, 40f);
        Pieces<HealthPiece>("HealthPHs", "Health", 18f, 55f);
        Pieces<StarPiece>("StarPHs", "Star", 33f, 48f);

        void Challenge(string group, COLLECTABLE_PIECE type, string topic, string message, int[] types, BIKE_TRICK[] tricks, float[] parameters, float timeLimit)
        {
            ChallengePiecePH c = Add<ChallengePiecePH>(topic, Obj(group, items).transform, 70f);
            c.pieceType = type;
            c.collectableId = 0;
            c.topic = topic;
            c.message = message;
            c.typeToDo = types;
            c.trickToDo = tricks;
            c.paramToDo = parameters;
            c.timeLimit = timeLimit;
            c.hasShowMe = id == MAP_ID.BEACH;
            c.trigger = Add<ChallengePiece>("Trigger", c.transform);
            c.trigger.challengeInfo = c;
            Trigger(c.trigger.gameObject, 1f, 2f);
            c.trigger.gameObject.AddComponent<Renderer>();
            c.checkPoints = new CheckPointPH[2];
            for (int i = 0; i < 2; i++)
            {
                CheckPointPH cp = Add<CheckPointPH>("Flag " + i, c.transform, 15f + 15f * i);
                cp.checkPointId = i;
                cp.instruction = i == 0 ? "Next flag ahead" : "Last flag!";
                Trigger(cp.gameObject, 1f, 3f);
                cp.gameObject.AddComponent<Renderer>();
                c.checkPoints[i] = cp;
            }
        }
        Challenge("EasyChallengePHs", COLLECTABLE_PIECE.EASY_CHALLENGE, "Easy Challenge", "Let's see some air.",
                  new[] { (int)CHALLENGE_TRICK_TYPE.ANY_AIRTRICK }, new[] { BIKE_TRICK.NONE }, new[] { 1f }, 20f);
        Challenge("NormalChallengePHs", COLLECTABLE_PIECE.NORMAL_CHALLENGE, "Normal Challenge", "Two tricks, then the flags.",
                  new[] { (int)CHALLENGE_TRICK_TYPE.BIKE_TRICK, (int)CHALLENGE_TRICK_TYPE.ANY_AIRTRICK },
                  new[] { BIKE_TRICK.TAILWHIP, BIKE_TRICK.NONE }, new[] { 1f, 1f }, 20f);

        BarrierPH barrier = Add<BarrierPH>("Barrier 0", Obj("BarrierPHs", items).transform, 130f);
        barrier.instruction = "Wait for the gate";
        Trigger(barrier.gameObject, 1f, 3f);
        barrier.gameObject.AddComponent<Renderer>();

        GameObject rail = Obj("Rail", map.transform, 20f);
        Trigger(rail, 10f, 0.8f);
        rail.AddComponent<Renderer>();
        return map;
    }

    /// <summary>
    /// A cut-scene group of three scenes (the middle one a picture with no dialogue), each with a picture that
    /// fades. The ending's last scene sets off fireworks and confetti.
    /// </summary>
    static GameObject BuildCutScenes(string title, bool ending)
    {
        GameObject root = new GameObject(title + " CutScenes");
        CutSceneGroup group = root.AddComponent<CutSceneGroup>();
        string[][] lines = {
            new[] { title + ": the story goes on.", "A rider arrives." },
            new string[0],
            new[] { ending ? "And that is the end of the story." : "Time to ride." } };
        DIALOGUE_TYPE[][] speakers = {
            new[] { DIALOGUE_TYPE.NARRATOR, DIALOGUE_TYPE.PLAYER }, new DIALOGUE_TYPE[0], new[] { DIALOGUE_TYPE.MCGREEDY } };
        group.cutScenes = new CutScene[3];
        for (int i = 0; i < 3; i++)
        {
            CutScene scene = Add<CutScene>(title + " Scene " + (i + 1), root.transform, 0f, 0f, false);
            scene.dialogueText = lines[i];
            scene.dialogueType = speakers[i];
            scene.fireworks = scene.confetti = ending && i == 2;
            Sprite<PackedSprite>("Picture", scene.transform, null).gameObject.AddComponent<TimedFadeSprite>();
            scene.gameObject.SetActiveRecursively(false);
            group.cutScenes[i] = scene;
        }
        return root;
    }
}
