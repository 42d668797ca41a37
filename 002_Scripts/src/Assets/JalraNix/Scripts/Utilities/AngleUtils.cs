using UnityEngine;


namespace JalraNix.Utilities
{
	/// <summary>
	/// A collection of global transform methods for the application
	/// </summary>
	public static class AngleUtils
	{
		/// <summary>
		/// Calculates the rotation angle in space of a target Transform relative to the main camera
		/// </summary>
		/// <returns>The angle 2D.</returns>
		/// <param name="targetObject">Target object.</param>
		/// <param name="camera">Main camera.</param>
		public static Vector3 GetRotationAngle2D(Transform targetObject, Camera camera)
		{
			// Get position of mouse
			Vector3 mousePosition = Input.mousePosition;
			// The target is converted to screen pixels so it shares a space with
			// Input.mousePosition.
			Vector3 targetPosition = camera.WorldToScreenPoint(targetObject.position);
			
			// Get adjacent position relative to target object
			mousePosition.x = mousePosition.x - targetPosition.x;
			mousePosition.y = mousePosition.y - targetPosition.y;
			
			// Atan2 measures from the +x axis, and subtracting 90 makes 0 point straight up. A
			// cursor directly right gives -90 and one directly above gives 0. The result lies in
			// -270 to 90.
			float angle = Mathf.Atan2(mousePosition.y, mousePosition.x)*Mathf.Rad2Deg - 90f;
			return new Vector3(0,0,angle);
		}
		
		/// <summary>
		/// Calculates the rotation angle in local space of a target quaternion rotation
		/// </summary>
		/// <returns>The local angle in 2D.</returns>
		/// <param name="localRotation">Local rotation.</param>
		public static float GetLocalRotationAngle2D(Quaternion localRotation)
		{
			// Quaternion.Angle is unsigned, from 0 to 180. A z Euler angle over 180 makes the
			// result negative, so z 270 gives -90.
			float sign = localRotation.eulerAngles.z > 180f ? -1 : 1;
			return sign * Quaternion.Angle(Quaternion.Euler(Vector3.zero), localRotation);
		}
		
		/// <summary>
		/// Gets the oppositing angle from a target angle
		/// </summary>
		/// <returns>The opposite angle (-180 or +180 degrees from inputted value).</returns>
		/// <param name="angle">Angle.</param>
		public static float GetOppositeAngle(float angle)
		{
			// Determine if target angle is a positive or negative value
			if (NumberUtils.IsLessThanOrNearlyEqual(angle, 0f))
				return angle + 180f;
			// 30 gives -150 and -30 gives 150, so an input in -180 to 180 stays in that range.
			return angle - 180f;
		}
		
		/// <summary>
		/// Determines whether the second angle is a right angle relative to the first angle (+/-90 degrees from first angle)
		/// </summary>
		/// <param name="angle1">Angle1.</param>
		/// <param name="angle2">Angle2.</param>
		public static bool IsRightAngle(float angle1, float angle2)
		{
			// The difference is not wrapped, so 0 and 270 gives false while 0 and -90 gives true.
			float targetAngle = angle2 - angle1;
			float targetAngleAbs = Mathf.Abs(targetAngle);
			return NumberUtils.IsNearlyEqual(targetAngleAbs, 90f);
		}
	}
}
