/// <summary>
/// Blanks the attached camera by zeroing its culling mask in Awake, then restores the saved mask on
/// a later LateUpdate and disables itself.
/// </summary>
public class GuiCameraEnabler : UnityEngine.MonoBehaviour {
    private int lateUpdateCount;
    private int cullingMask;

    private void Awake() {
        this.cullingMask = this.camera.cullingMask;
        this.camera.cullingMask = 0;
    }

    private void LateUpdate() {
        this.lateUpdateCount++;
        // Restores on the second LateUpdate, when lateUpdateCount reaches 2.
        if (this.lateUpdateCount < 2) {
            return;
        }
        this.camera.cullingMask = this.cullingMask;
        // Disabling stops further LateUpdate calls, so the restore runs only once.
        this.enabled = false;
    }
}
