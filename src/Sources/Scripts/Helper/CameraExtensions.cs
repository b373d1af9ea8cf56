using UnityEngine;

/// <summary>
/// Aspects within 0.05 of 4:3 are left untouched.
/// </summary>
public static class CameraExtensions {

    //the needed camera to adjust aspect ratio for
    public static void AdjustFoV(this Camera camera) {

         //(1024/768 = 20/15)
        if (Mathf.Abs(camera.aspect - (1.3333334f)) > 0.05) { 
            // fieldOfView = 2*Atan[screenSize.Height / (2*distanceToCamera)]

            // So what we do here is we simply compute the ratio of our desired
            // camera's aspect with respect to the default GoblinMine's camera's
            // aspect (default).  We take the default FOV and multiply this
            // ratio to get the FOV that we should have.
            float adjustmentRatio = (1.3333334f)/camera.aspect;

            // This multiplies the current FOV, so repeated calls keep changing it. Call it once
            // per camera. Example: a 16:9 aspect (1.78) gives a ratio of 0.75, which turns 60°
            // into 45°.
            camera.fieldOfView *= adjustmentRatio;
        }
    }
}
