public class GuiCameraEnabler : UnityEngine.MonoBehaviour {
    private int i;
    private int cullingMask;

    public GuiCameraEnabler() {
    }

    private void Awake() {
        this.cullingMask = this.camera.cullingMask;
        // A zero mask draws no layers.
        this.camera.cullingMask = 0;
    }

    private void LateUpdate() {
        this.i++;
        // Restores on the second LateUpdate, when i reaches 2.
        if (this.i < 2) {
            return;
        }
        this.camera.cullingMask = this.cullingMask;
        this.enabled = false;
    }
}
