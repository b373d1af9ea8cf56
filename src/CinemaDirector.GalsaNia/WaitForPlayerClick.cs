namespace CinemaDirector.GalsaNia
{
    /// <summary>
    /// Holds the cutscene at its fire time until the player clicks the object that hands the click on (OnClick).
    /// </summary>
    [CutsceneItem("GalsaNia", "Wait For Player Click", CutsceneItemGenre.GlobalItem)]
    public class WaitForPlayerClick : CinemaGlobalEvent
    {
        private Cutscene _waitingCutscene;

        public override void Trigger()
        {
            _waitingCutscene = GetComponentInParent<Cutscene>();
            if (_waitingCutscene != null)
            {
                _waitingCutscene.Pause();
            }
        }

        public void OnClick()
        {
            if (_waitingCutscene != null)
            {
                Cutscene cutscene = _waitingCutscene;
                _waitingCutscene = null;
                cutscene.Play();
            }
        }
    }
}
