/*
 * Drives a progress slider toward a target score and lights up to three stars as goals are passed.
 * UpdateScore adds to the score, turns it into a fraction of TargetScore capped at 1, checks the
 * two goal fractions and full completion, and tweens the slider from the last shown value.
 * ScorebarParams holds the score and goal state; SetParams resets it and then overlays JSON
 * values.
 */
using System;
using UnityEngine;
using JalraNix.UI;

namespace com.mirifen.fw.core {
    /// <summary>
    /// Score progress and goal thresholds of the Scorebar
    /// </summary>
    [Serializable]
    public class ScorebarParams {
        public float CurrentScore;
        public float TargetScore;
        /// <summary>
        /// Goals are fractions of TargetScore, not absolute scores.
        /// </summary>
        public float Goal1;
        public float Goal2;
        public bool ReachedGoal1;
        public bool ReachedGoal2;
        public bool ReachedGoal3;

        public ScorebarParams() {
            Reset();
        }

        public void Reset() {
            CurrentScore = 0f;
            TargetScore = 0f;
            Goal1 = 0.6f;
            Goal2 = 0.8f;
            ReachedGoal1 = false;
            ReachedGoal2 = false;
            ReachedGoal3 = false;
        }
    }

    /// <summary>
    /// Progress Scorebar
    ///
    /// requires <c>TweenSliderValue</c> component.
    /// </summary>
    [RequireComponent(typeof(TweenSliderValue))]
    public class Scorebar : MonoBehaviour, ISerializable {
        [SerializeField]
        public GameObject _starTier1;

        [SerializeField]
        public GameObject _starTier2;

        [SerializeField]
        public GameObject _starTier3;

        private TweenSliderValue _tweenSlider;

        private SoundClipLibrary _soundClipLibrary;

        // Local
        private ScorebarParams _scoreBarParams = new ScorebarParams();
        private float _progress;

        private void Awake() {
            _tweenSlider = GetComponent<TweenSliderValue>();
            _soundClipLibrary = GetComponent<SoundClipLibrary>();
        }

        public void ExecuteCmd(string cmd, string serializedParams) {
        }

        public void SetParams(string serializedParams) {
            if (serializedParams != string.Empty) {
                // Resetting first makes fields absent from the JSON fall back to defaults, but
                // Reset only acts once Awake has found both the slider tween and a
                // SoundClipLibrary.
                Reset();
                JsonUtility.FromJsonOverwrite(serializedParams, _scoreBarParams);
            }
        }

        public string GetParams() {
            return string.Empty;
        }

        public void UpdateScore(float deltaScore) {
            _scoreBarParams.CurrentScore += deltaScore;

            // Example: with TargetScore 100, scores of 65, 85 and 115 give 0.65, 0.85 and 1,
            // lighting one star at each step, while one jump from 0 to 100 lights all three in a
            // single call. A TargetScore of 0 yields infinity, which is capped to 1, or NaN when
            // the score is also 0.
            float newProgress = _scoreBarParams.CurrentScore / _scoreBarParams.TargetScore;
            if (newProgress > 1) {
                newProgress = 1;
            }

            // Check any goal achievement
            if (newProgress >= _scoreBarParams.Goal1 && !_scoreBarParams.ReachedGoal1) {
                // Reached flags stop a star and its sound from repeating, and a falling score
                // never turns stars off.
                _scoreBarParams.ReachedGoal1 = true;
                _starTier1.SetActive(true);
                _soundClipLibrary.PlaySound("GOAL_REACHED", 0.5f);
            }
            if (newProgress >= _scoreBarParams.Goal2 && !_scoreBarParams.ReachedGoal2) {
                _scoreBarParams.ReachedGoal2 = true;
                _starTier2.SetActive(true);
                _soundClipLibrary.PlaySound("GOAL_REACHED", 0.5f);
            }
            if (newProgress == 1 && !_scoreBarParams.ReachedGoal3) {
                _scoreBarParams.ReachedGoal3 = true;
                _starTier3.SetActive(true);
                _soundClipLibrary.PlaySound("GOAL_COMPLETED");
            }

            UpdateProgress(newProgress);
        }

        private void Reset() {
            if (_tweenSlider != null && _soundClipLibrary != null) {
                _scoreBarParams.Reset();

                UpdateProgress(0f);

                _starTier1.SetActive(false);
                _starTier2.SetActive(false);
                _starTier3.SetActive(false);
            }
        }

        private void UpdateProgress(float toValue) {
            _tweenSlider.FromValue = _progress;
            _tweenSlider.ToValue = toValue;
            _tweenSlider.StartTween();
            // The stored value becomes the start of the next tween.
            _progress = toValue;
        }
    } // end Scorebar
}  // end namespace com.mirifen.fw.core
