// Stand-in for the Fibrum headset SDK's controller: holds the lens distance that ViewSize reads.
public static class FibrumController
{
	/// 0 means each eye gets a full half of the screen.
	public static float distanceBetweenLens;
}
