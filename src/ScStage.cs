/// <summary>
/// The stage table and the chosen stage. GameMgr reads it in its field initializers, so a stage
/// is chosen before the stage scene is built; stage 0 is in force until then.
/// </summary>
public class ScStage {

	// Per stage: marines, firebats, and the cap on enemies alive at once. Stage 2 is endless.
	public static int[,] terranNum = {
		{ 3, 2, 3 },
		{ 6, 4, 4 },
		{ 9999, 9999, 6 }
	};

	public static int stageNum = 0;
	// Counts still to kill on the chosen stage.
	public static int marineNumber = terranNum [0, 0];
	public static int firebatNumber = terranNum [0, 1];

	public static void SelectStage (int stage) {
		stageNum = stage;
		marineNumber = terranNum [stage, 0];
		firebatNumber = terranNum [stage, 1];
	}
}
