/*
 * Turns Unity GUI key-down events into a stream of characters. OnGUI inspects each KeyDown event
 * and maps its key code to a single char. Letters map to lowercase, and digits, a set of
 * punctuation keys, Backspace, Return and Space map to their own chars. The char is pushed through
 * OnCharacterDetected. A listed group of symbol codes, and any code not mentioned, produce
 * nothing. Subscribers receive each char synchronously during the GUI pass in which the event
 * arrives.
 */
using System;
using UnityEngine;
using UniRx;

namespace Views
{
    public class KeyDetector : MonoBehaviour
    {
        /// <summary>
        /// The subject is private, so only OnGUI can push characters; outside code can only
        /// subscribe.
        /// </summary>
        private readonly Subject<char> _subjectOnCharacterDetected = new Subject<char>();

        /// <summary>
        /// Exposed only as IObservable, so subscribers cannot emit or complete the stream.
        /// </summary>
        public IObservable<char> OnCharacterDetected => _subjectOnCharacterDetected;

        /// <summary>
        /// Unity may call OnGUI several times per frame with different events. Filtering on KeyDown
        /// keeps repaint, layout and key-up passes from emitting anything.
        /// </summary>
        private void OnGUI()
        {
            // Only key-down events are considered, so releasing a key emits nothing.
            if (Event.current.type == EventType.KeyDown)
            {
                // Only keyCode is used, not the event's character. The same physical key therefore
                // always yields the same char, with or without Shift. A KeyDown that carries a
                // keyCode of None matches no case and emits nothing.
                switch (Event.current.keyCode)
                {
                    // These symbol codes are swallowed on purpose: they break out without
                    // emitting, unlike the punctuation cases further down, which are forwarded.
                    case KeyCode.Exclaim:
                    case KeyCode.DoubleQuote:
                    case KeyCode.Hash:
                    case KeyCode.Dollar:
                    case KeyCode.Percent:
                    case KeyCode.Ampersand:
                    case KeyCode.Quote:
                    case KeyCode.LeftParen:
                    case KeyCode.RightParen:
                    case KeyCode.Asterisk:
                    case KeyCode.Plus:

                    // Less, Equals, Greater and Question are also dropped, while Comma, Period and
                    // Slash below are forwarded.
                    case KeyCode.Less:
                    case KeyCode.Equals:
                    case KeyCode.Greater:
                    case KeyCode.Question:

                    // BackQuote shares the same silent break as the group above it.
                    case KeyCode.BackQuote:
                        break;

                    // Letters always map to lowercase: a Shift-held A still emits 'a', because
                    // only keyCode is looked at.
                    case KeyCode.A:
                        _subjectOnCharacterDetected.OnNext('a');
                        break;

                    case KeyCode.B:
                        _subjectOnCharacterDetected.OnNext('b');
                        break;

                    case KeyCode.C:
                        _subjectOnCharacterDetected.OnNext('c');
                        break;

                    case KeyCode.D:
                        _subjectOnCharacterDetected.OnNext('d');
                        break;

                    case KeyCode.E:
                        _subjectOnCharacterDetected.OnNext('e');
                        break;

                    case KeyCode.F:
                        _subjectOnCharacterDetected.OnNext('f');
                        break;

                    case KeyCode.G:
                        _subjectOnCharacterDetected.OnNext('g');
                        break;

                    case KeyCode.H:
                        _subjectOnCharacterDetected.OnNext('h');
                        break;

                    case KeyCode.I:
                        _subjectOnCharacterDetected.OnNext('i');
                        break;

                    case KeyCode.J:
                        _subjectOnCharacterDetected.OnNext('j');
                        break;

                    case KeyCode.K:
                        _subjectOnCharacterDetected.OnNext('k');
                        break;

                    case KeyCode.L:
                        _subjectOnCharacterDetected.OnNext('l');
                        break;

                    case KeyCode.M:
                        _subjectOnCharacterDetected.OnNext('m');
                        break;

                    case KeyCode.N:
                        _subjectOnCharacterDetected.OnNext('n');
                        break;

                    case KeyCode.O:
                        _subjectOnCharacterDetected.OnNext('o');
                        break;

                    case KeyCode.P:
                        _subjectOnCharacterDetected.OnNext('p');
                        break;

                    case KeyCode.Q:
                        _subjectOnCharacterDetected.OnNext('q');
                        break;

                    case KeyCode.R:
                        _subjectOnCharacterDetected.OnNext('r');
                        break;

                    case KeyCode.S:
                        _subjectOnCharacterDetected.OnNext('s');
                        break;

                    case KeyCode.T:
                        _subjectOnCharacterDetected.OnNext('t');
                        break;

                    case KeyCode.U:
                        _subjectOnCharacterDetected.OnNext('u');
                        break;

                    case KeyCode.V:
                        _subjectOnCharacterDetected.OnNext('v');
                        break;

                    case KeyCode.W:
                        _subjectOnCharacterDetected.OnNext('w');
                        break;

                    case KeyCode.X:
                        _subjectOnCharacterDetected.OnNext('x');
                        break;

                    case KeyCode.Y:
                        _subjectOnCharacterDetected.OnNext('y');
                        break;

                    case KeyCode.Z:
                        _subjectOnCharacterDetected.OnNext('z');
                        break;

                    // The top-row digit keys map to '0' through '9'. Keypad digit codes have no
                    // case here, so they emit nothing.
                    case KeyCode.Alpha0:
                        _subjectOnCharacterDetected.OnNext('0');
                        break;

                    case KeyCode.Alpha1:
                        _subjectOnCharacterDetected.OnNext('1');
                        break;

                    case KeyCode.Alpha2:
                        _subjectOnCharacterDetected.OnNext('2');
                        break;

                    case KeyCode.Alpha3:
                        _subjectOnCharacterDetected.OnNext('3');
                        break;

                    case KeyCode.Alpha4:
                        _subjectOnCharacterDetected.OnNext('4');
                        break;

                    case KeyCode.Alpha5:
                        _subjectOnCharacterDetected.OnNext('5');
                        break;

                    case KeyCode.Alpha6:
                        _subjectOnCharacterDetected.OnNext('6');
                        break;

                    case KeyCode.Alpha7:
                        _subjectOnCharacterDetected.OnNext('7');
                        break;

                    case KeyCode.Alpha8:
                        _subjectOnCharacterDetected.OnNext('8');
                        break;

                    case KeyCode.Alpha9:
                        _subjectOnCharacterDetected.OnNext('9');
                        break;

                    // From here on, each punctuation key code emits its own symbol char.
                    case KeyCode.Minus:
                        _subjectOnCharacterDetected.OnNext('-');
                        break;

                    case KeyCode.Caret:
                        _subjectOnCharacterDetected.OnNext('^');
                        break;

                    // The backslash has to be escaped in a C# char literal; the emitted value is a
                    // single backslash.
                    case KeyCode.Backslash:
                        _subjectOnCharacterDetected.OnNext('\\');
                        break;

                    case KeyCode.At:
                        _subjectOnCharacterDetected.OnNext('@');
                        break;

                    case KeyCode.LeftBracket:
                        _subjectOnCharacterDetected.OnNext('[');
                        break;

                    // Semicolon and Colon are separate key codes, so each has its own case and
                    // char.
                    case KeyCode.Semicolon:
                        _subjectOnCharacterDetected.OnNext(';');
                        break;

                    case KeyCode.Colon:
                        _subjectOnCharacterDetected.OnNext(':');
                        break;

                    case KeyCode.RightBracket:
                        _subjectOnCharacterDetected.OnNext(']');
                        break;

                    // Comma, Period and Slash are forwarded, while their Less, Greater and
                    // Question codes above are not.
                    case KeyCode.Comma:
                        _subjectOnCharacterDetected.OnNext(',');
                        break;

                    case KeyCode.Period:
                        _subjectOnCharacterDetected.OnNext('.');
                        break;

                    case KeyCode.Slash:
                        _subjectOnCharacterDetected.OnNext('/');
                        break;

                    case KeyCode.Underscore:
                        _subjectOnCharacterDetected.OnNext('_');
                        break;

                    // Backspace is sent as the control char '\b'. Whether it deletes anything
                    // depends on how TypeCharacter handles that char.
                    case KeyCode.Backspace:
                        _subjectOnCharacterDetected.OnNext('\b');
                        break;

                    // Return is sent as '\r' rather than '\n'.
                    case KeyCode.Return:
                        _subjectOnCharacterDetected.OnNext('\r');
                        break;

                    // Space emits ' '; any key code not listed in this switch falls through
                    // silently.
                    case KeyCode.Space:
                        _subjectOnCharacterDetected.OnNext(' ');
                        break;
                }
            }
        }
    }
}
