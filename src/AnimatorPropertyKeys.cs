/// <summary>
/// Names of the Animator parameters that the characters and the level set.
/// </summary>
public static class AnimatorPropertyKeys
{
	public const string Moving = "Moving";
	public const string Fire = "Fire";
	public const string GameOver = "GameOver";
}
