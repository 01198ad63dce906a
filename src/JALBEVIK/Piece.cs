/*
 * Shows one wheel segment: SetValue either displays a number with its sprite or switches the
 * segment into a lost-turn state, and GetValue reports the stored number, which is -1 whenever the
 * segment is lost.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALBEVIK
{
    public class Piece : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private TextMesh _textMeshNumber;
        [SerializeField] private TextMesh _textMeshLostTurn;
        /// <summary>
        /// Starts at -1, the same value SetValue stores for a lost-turn segment.
        /// </summary>
        public int value = -1;
        private bool isLost;

        public SpriteRenderer SpriteRenderer => _spriteRenderer;

        public bool IsLost => isLost;

        /// <summary>
        /// Passing isLostTurn true ignores _value and sprite, hides the number and sprite, and
        /// shows the lost-turn text instead.
        /// </summary>
        public void SetValue(int _value, Sprite sprite = null, bool isLostTurn = false)
        {
            isLost = isLostTurn;
            if (isLostTurn)
            {
                _textMeshLostTurn.gameObject.SetActive(true);
                _textMeshNumber.gameObject.SetActive(false);
                SpriteRenderer.gameObject.SetActive(false);
                value = -1;
                _textMeshNumber.text = "Lost";
            }
            else
            {
                _textMeshLostTurn.gameObject.SetActive(false);
                _textMeshNumber.gameObject.SetActive(true);
                SpriteRenderer.gameObject.SetActive(true);
                SpriteRenderer.sprite = sprite;
                value = _value;
                _textMeshNumber.text = _value.ToString();
            }
        }

        public int GetValue()
        {
            return value;
        }

        /// <summary>
        /// Touches only the sprite and number objects; the lost-turn text keeps its current
        /// visibility.
        /// </summary>
        public void SetActive(bool isActive)
        {
            _spriteRenderer.gameObject.SetActive(isActive);
            _textMeshNumber.gameObject.SetActive(isActive);
        }
    }
}
