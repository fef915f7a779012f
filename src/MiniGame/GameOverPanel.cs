/*
 * Runs the results screen that plays after a mini game ends. Float assigns the illustration and
 * ticket bar, resets every visual through Initialize, and then starts two timelines. The Floating
 * coroutine scales and fades in the game-over text and then slides in the panels one after
 * another. A DOTween sequence counts gold, gem, score and high score up from zero one at a time
 * and then fills the ticket bar. The retry button reloads the current scene and works only while
 * tickets remain. Exit loads the store scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace MiniGame
{
    public class GameOverPanel : AdvStaticComponent<GameOverPanel>
    {
        [Header("Component")]
        [SerializeField] private Image illustImage;
        [SerializeField] private Text goldText;
        [SerializeField] private Text gemText;
        [SerializeField] private Text scoreText;
        [SerializeField] private Text highScoreText;
        [SerializeField] private ToggleGuageBar ticketBar;
        [SerializeField] private Button retryButton;
        [SerializeField] private FloatingUI floatingUI;
        [Header(" - GameOver")]
        [Header("Effect")]
        [SerializeField] private float sizingTime;
        [SerializeField] private float initialSize;
        [SerializeField] private Text gameOverText;
        [SerializeField] private float sizingAfterDelay;
        [SerializeField][Header(" - Value")] private float tweeiningPreDelay;
        [SerializeField] private float tweeningTime;
        [SerializeField] private float tweeningInterval;
        [Header(" - Initial")]
        [SerializeField] private float panelDelay;
        [SerializeField] private float panelOriginRight;
        [SerializeField] private float panelMovingTime;
        [SerializeField] private float panelMovingInterval;
        [SerializeField] private CanvasGroup[] panels;

        /// <summary>
        /// Puts every animated element at its starting pose. The game-over text is set to
        /// initialSize and made transparent, and the four value texts are set to 0. Each panel is
        /// put panelOriginRight right of its local origin and hidden.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            gameOverText.transform.localScale = Vector3.one * initialSize;
            gameOverText.Fade(0f);
            var texts = new List<Text>();
            texts.Add(goldText);
            texts.Add(gemText);
            texts.Add(scoreText);
            texts.Add(highScoreText);
            texts.ForEach(t => t.SetInt(0));
            foreach (var panel in panels) {
                panel.transform.localPosition = Vector3.right * panelOriginRight;
                panel.alpha = 0;
            }
        }

        /// <summary>
        /// Inspector button that skips the animation and shows the finished layout: full-size
        /// opaque text and every panel at its local origin, fully visible.
        /// </summary>
        [Button]
        private void ForceFloat()
        {
            gameOverText.transform.localScale = Vector3.one;
            gameOverText.Fade(1f);
            foreach (var panel in panels) {
                panel.transform.localPosition = Vector3.zero;
                panel.alpha = 1;
            }
        }

        [Button]
        public void DebugFloat()
        {
            // Integer Random.Range excludes its upper bound, so gold is 1 to 999. Ticket 3 of max
            // 5 keeps the retry button enabled.
            Float("jx", UnityEngine.Random.Range(1, 1000), UnityEngine.Random.Range(1, 100), UnityEngine.Random.Range(1, 300), UnityEngine.Random.Range(300, 1000), 5, 3);
        }

        public void Float(string ilId, int gold, int gem, int score, int highScore, int maxTicket, int ticket)
        {
            floatingUI.Float();
            illustImage.sprite = SpriteStorage.GetSpeechSprite(ilId);
            // The bar starts empty so the last tween in the sequence below fills it from 0.
            ticketBar.Initialize(maxTicket, 0);
            // Reset runs after the sprite and bar setup but before the coroutine and tweens start,
            // so both animate from the reset pose.
            Initialize();
            StartCoroutine(Floating());

            // With ticket 0 the button is disabled and no listener is added. With ticket 2 it is
            // enabled and clicking reloads the active scene by name.
            retryButton.interactable = 0 < ticket;
            if (0 < ticket) {
                retryButton.onClick.AddListener(() => {
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                });
            }

            List<Tuple<Text, int>> valueTexts = new List<Tuple<Text, int>> () {
                new Tuple<Text, int>(goldText, gold),
                new Tuple<Text, int>(gemText, gem),
                new Tuple<Text, int>(scoreText, score),
                new Tuple<Text, int>(highScoreText, highScore)
            };
            // SetUpdate(true) makes the sequence run on unscaled time, so it plays even if
            // Time.timeScale is 0. For example, with a pre-delay of 0.5, tweeningTime 1 and
            // interval 0.2, the ticket bar starts at 0.5 + 4 × 1.2 = 5.3 seconds and ends one
            // second later.
            var sequence = DOTween.Sequence().SetUpdate(true);
            sequence.AppendInterval(tweeiningPreDelay);
            foreach (var item in valueTexts) {
                // The getter only supplies the start value. Because the setter writes to the text
                // and never to value, every count starts from 0.
                int value = 0;
                Text text = item.Item1;
                int toValue = item.Item2;
                sequence.Append(DOTween.To(()=>value, text.SetInt, toValue, tweeningTime)
                    .SetUpdate(true));
                sequence.AppendInterval(tweeningInterval);
            }
            // Tweens the bar from its current value (0 after Initialize) to the remaining ticket
            // count over one second.
            sequence.Append(DOTween.To(()=>ticketBar.value, ticketBar.SetValue, ticket, 1f));
        }

        IEnumerator Floating()
        {
            // Waits panelDelay, fades and scales the title to full size over sizingTime, and waits
            // sizingAfterDelay. It then slides each panel from panelOriginRight to local x 0,
            // starting each one panelMovingInterval after the previous one. The waits use unscaled
            // time, like the tweens, so the panel plays even while Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(panelDelay);

            gameOverText.DOFade(1f, sizingTime).SetUpdate(true);
            gameOverText.transform.DOScale(Vector3.one, sizingTime).SetUpdate(true);
            yield return new WaitForSecondsRealtime(sizingAfterDelay);

            foreach (var panel in panels) {
                panel.transform.localPosition = Vector3.right * panelOriginRight;
                panel.alpha = 0;
                panel.transform.DOLocalMoveX(0, panelMovingTime).SetUpdate(true);
                panel.DOFade(1f, panelMovingTime).SetUpdate(true);
                yield return new WaitForSecondsRealtime(panelMovingInterval);
            }
        }

        public void Exit()
        {
            SceneManager.LoadScene(SceneLoader.STORE_SCENE);
        }
    }
}
