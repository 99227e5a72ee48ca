namespace Selnevex
{
    ///
    /// Core controller for handling ZObjects
    ///

    public static class ZCore
    {
        ///
        /// Runs the logic on the provided ZObject
        ///
        ///   input= ZObject to run.
        ///   volumeFactor= Volume factor to consider when playing ZAudio (ignored for ZMusic).
        ///   pitchFactor= Pitch factor to consider when playing ZAudio (ignored for ZMusic).
        ///   ZSource= ZSource that will be playing the provided ZObject.
        ///


        public static ZSource RunLogic(ZObject input, float volumeFactor = 1f, float pitchFactor = 1f)
        {
            // ZMusic is checked first; anything else is treated as ZAudio, and if that cast fails
            // RunZAudio gets null and returns null.
            if (input == null)
                return null;
            if (input is ZMusic)
                return RunZMusic(input as ZMusic);
            else
                return RunZAudio(input as ZAudio, volumeFactor, pitchFactor);
        }

        ///
        /// Runs the ZAudio clip behavior on the provided ZAudio.
        ///
        ///   input= ZAudio to play from.
        ///   volumeFactor= Volume factor to consider when playing this ZAudio.
        ///   pitchFactor= Pitch factor to consider when playing this ZAudio.
        ///   ZSource= ZSource that will be playing this sequence of ZAudio.
        ///

        private static ZSource RunZAudio(ZAudio input, float volumeFactor = 1f, float pitchFactor = 1f)
        {
            if (input == null)
                return null;

            // Multiplies the object's own volume and pitch by the caller's factors; a volume of
            // 0.5 with a factor of 0.5 plays at 0.25.
            volumeFactor = input.Volume * volumeFactor;
            pitchFactor = input.Pitch * pitchFactor;

            // A negative index means the object has nothing left to choose.
            int nextIndex = ZUtils.GetNextIndex(input);

            if (nextIndex < 0)
            {
                ZUtils.NoClipMessage(input.name);

                return null;
            }

            if (input.Items[nextIndex] == null)
            {
                ZUtils.NoClipMessage(input.name);

                return null;
            }

            // Returns null without an error when the pool gives no source, so callers have to
            // check the result.
            ZSource sourceToPlay = ZPoolManager.Instance.GetSource();

            if (sourceToPlay != null)
                sourceToPlay.SetSourceAudioObject(input, volumeFactor, pitchFactor, input.Items[nextIndex]);

            return sourceToPlay;
        }

        ///
        /// Runs the ZMusic behavior on the provided ZMusic.
        ///
        ///   input= ZMusic to play from.
        ///   ZSource= ZSource that will be playing this ZMusic.
        ///

        private static ZSource RunZMusic(ZMusic input)
        {
            if (input == null)
                return null;

            UnityEngine.AudioClip clip = input.Clip;
            if (clip == null)
            {
                ZUtils.NoClipMessage(input.name);

                return null;
            }

            // Music takes a source from a separate pool and ignores caller factors, using only its
            // own volume and pitch.
            ZSource sourceToPlay = ZPoolManager.Instance.GetMusicSource();

            if (sourceToPlay != null)
                sourceToPlay.SetSourceAudioObject(input, input.Volume, input.Pitch, clip);

            return sourceToPlay;
        }
    }
}
