using UnityEngine;

using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// Gets called on game start and means that graphics were initialized. This state provides ability to show intro animation, which is skipped if user clicks left mouse button.
    /// </summary>
    public class GameStateIntro : GameState {

        public GameStateIntro(GameObject cameraObject){
            mCameraObject = cameraObject;
        }

        public override void destroy() {
            Object.Destroy(mCameraObject);
        }

        public override void update(float timeStep) {
            // The step is clamped to 0.1 so one long frame, such as the first after loading,
            // cannot skip most of the intro.
            float limitedTimestep = Mathf.Min(timeStep, 0.1f);

            mIntroTime -= limitedTimestep;

            if (mIntroTime <= 0.0f) {
                Singleton<GameManager>.Instance.setState(new GameStateTitle());
            }

            // Skip.
            if (Input.GetMouseButton(0)) {
                // Setting the time to 0 also drops the logo alpha to 0; the state switch then
                // happens on the next update.
                mIntroTime = 0.0f;
            }
        }

        public override void onGui() {
            float logoAlpha = 1.0f;

            // Alpha over the 5 second intro: fades in over the first second (at 4.5 left, alpha
            // 0.5), stays at 1, and fades out over the last second.
            if (mIntroTime > 4.0f) {
                logoAlpha = Intro - mIntroTime;
            }
            else if (mIntroTime < 1.0f) {
                logoAlpha = mIntroTime;
            }

            mScreenRenderer.renderLogo(mCompanyLogo, logoAlpha);
        }

        public override void init() {
            mIntroTime = Intro;
            mCompanyLogo = GlobalResources.getImage(GlobalImage.CompanyLogo);
        }

        public override bool isLoaded() { // After init loading is skipped.
            return true;
        }

        private const float Intro = 5.0f;

        private GameObject mCameraObject;
        private Texture2D mCompanyLogo;
        private ScreenRenderer mScreenRenderer = new ScreenRenderer();
        private float mIntroTime;
    }
}
