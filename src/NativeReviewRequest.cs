using System.Runtime.InteropServices;

public class NativeReviewRequest 
{
	#if UNITY_IPHONE
		[DllImport ("__Internal")]
		public static extern void IOSRequestReview();
	#endif

	public static void RequestReview()
	{
		#if UNITY_IPHONE
			IOSRequestReview();
		#endif
	}
}
