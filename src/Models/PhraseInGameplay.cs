/*
 * Models a puzzle phrase during play: the text becomes symbols and words, a random order for
 * revealing letters is fixed at construction, and the typing phase moves a cursor over a list of
 * editable letters. From builds the symbols and words, then the constructor collects the letters
 * and queues the reveal order. ShowALetter draws from that queue, while PrepareToType, Select,
 * Type and Erase edit the letters the player still has to fill. Symbol holds each character's
 * state and forwards visual changes to its events, and Word groups a word's symbols so the reveal
 * order can be spread across words. editableLetters is null until PrepareToType and after
 * CleanUpEditabeLetters; that switches how Score and IsEditable behave, and the cursor methods
 * need it set.
 */
using System.Collections.Generic;
using Core;
using Models.Powerups;
using UnityEngine;
using System.Linq;

namespace Models
{
    public class PhraseInGameplay
    {
        /// <summary>
        /// Raised by ShowALetter with the letter just revealed, after the letter's own reveal
        /// handling.
        /// </summary>
        public delegate void OnAutocomplete(Symbol letter);

        public event OnAutocomplete onAutocomplete;

        /// <summary>
        /// One position of the phrase; its state goes from Hidden to Autocompleted (revealed by the
        /// game) or Typed (entered by the player), and back to Hidden through Hide or Erase, while
        /// visual changes go out through the matching events.
        /// </summary>
        public class Symbol
        {
            public delegate void OnAutocomplete();

            public delegate void OnType();

            public delegate void OnErase();

            public delegate void OnBlink();

            public delegate void OnStopBlink();

            public delegate void OnMarkCharacter(Color32 color);

            public delegate void OnMarkUnderscore(Color32 color);

            public delegate void OnUnmarkUnderscore();

            public enum State
            {
                Hidden,
                Autocompleted,
                Typed
            };

            public enum Type
            {
                Letter,
                Space,
                Special
            };

            public enum UnderscoreStyle
            {
                Solid,
                Striped
            }

            public delegate void OnSetUnderscoreStyle(UnderscoreStyle style);
            /// <summary>
            /// Index in the uppercased, trimmed text handed to From.
            /// </summary>
            public int position;
            public char character;
            /// <summary>
            /// The player's entry; Hide resets it to '\0'.
            /// </summary>
            public char typedCharacter;
            State state;
            Type type;
            bool isBlinking;
            /// <summary>
            /// Starts at 1; Score multiplies the points per letter by it.
            /// </summary>
            int scoreMultiplier;
            /// <summary>
            /// Set by SetPowerup and dropped once it has fired in Autocomplete.
            /// </summary>
            Powerup powerup;

            public event OnAutocomplete onAutocomplete;

            public event OnType onType;

            public event OnErase onErase;

            public event OnBlink onBlink;

            public event OnStopBlink onStopBlink;

            public event OnMarkCharacter onMarkCharacter;

            public event OnMarkUnderscore onMarkUnderscore;

            public event OnUnmarkUnderscore onUnmarkUnderscore;

            public event OnSetUnderscoreStyle onSetUnderscoreStyle;

            public delegate void OnStartFlashing();

            public event OnStartFlashing onStartFlashing;

            public delegate void OnStopFlashing();

            public event OnStopFlashing onStopFlashing;

            public Symbol(int position, char character)
            {
                this.position = position;
                this.character = character;

                DefineType();
                state = State.Hidden;
                scoreMultiplier = 1;
            }

            /// <summary>
            /// Set once, at construction; only Letter symbols go into the letter lists of Word and
            /// of the phrase.
            /// </summary>
            void DefineType()
            {
                if (Util.IsLetter(character))
                    type = Type.Letter;
                else if (Util.IsSpace(character))
                    type = Type.Space;
                else
                    type = Type.Special;
            }

            public Type SymbolType
            {
                get { return type; }
            }

            public State CurrentState
            {
                get { return state; }
                set { state = value; }
            }


            /// <summary>
            /// State is set first, then the powerup hook runs and may change it again (FlashLetter
            /// hides the letter); the underscore is unmarked and the powerup dropped so the hook
            /// runs only once, and the view event comes last.
            /// </summary>
            public void Autocomplete()
            {
                state = State.Autocompleted;

                if (powerup != null)
                {
                    powerup.LetterAutocompleted();
                    UnmarkUnderscore();
                    powerup = null;
                }

                onAutocomplete();
            }

            /// <summary>
            /// Stores the entry as given; whether it is right is judged later by comparing with
            /// character.
            /// </summary>
            public void Typed(char character)
            {
                state = State.Typed;
                typedCharacter = character;

                onType();
            }

            /// <summary>
            /// Returns the letter to Hidden and clears its typed character before telling the view.
            /// </summary>
            public void Erase()
            {
                Hide();

                onErase();
            }

            public void Blink()
            {
                isBlinking = true;
                onBlink();
            }

            public void StopBlink()
            {
                isBlinking = false;
                onStopBlink();
            }

            public void MarkCharacter(Color32 color)
            {
                onMarkCharacter(color);
            }

            public void MarkUnderscore(Color32 color)
            {
                onMarkUnderscore(color);
            }

            public void UnmarkUnderscore()
            {
                onUnmarkUnderscore();
            }

            public bool IsBlinking()
            {
                return isBlinking;
            }

            /// <summary>
            /// Fills in the correct character as if the player had typed it.
            /// </summary>
            public void Complete()
            {
                Typed(character);
            }

            public void SetUnderscoreColor(Color32 color)
            {
                onMarkUnderscore(color);
            }

            public void SetUnderscoreStyle(UnderscoreStyle style)
            {
                onSetUnderscoreStyle(style);
            }

            /// <summary>
            /// Replaces the multiplier rather than multiplying it: calling with 2 and then 3 leaves
            /// 3.
            /// </summary>
            public void MultiplyScoreBy(int factor)
            {
                scoreMultiplier = factor;
            }

            public int ScoreMultiplier()
            {
                return scoreMultiplier;
            }

            /// <summary>
            /// Initialize runs straight away, so the powerup can style the letter, such as a
            /// striped underscore, as soon as it is attached.
            /// </summary>
            public void SetPowerup(Powerup powerup)
            {
                this.powerup = powerup;
                this.powerup.Initialize();
            }

            public bool HasPowerup()
            {
                return powerup != null;
            }

            /// <summary>
            /// Changes state without raising an event; Erase is the variant that also notifies the
            /// view. With typedCharacter at '\0' the letter fails AreLettersTypedCorrectly until it
            /// is typed again.
            /// </summary>
            public void Hide()
            {
                state = State.Hidden;
                typedCharacter = '\0';
            }

            public void StartFlashing()
            {
                onStartFlashing();
            }

            public void StopFlashing()
            {
                onStopFlashing();
            }
        }

        /// <summary>
        /// A run of non-space symbols ending at a space, a hyphen or the end of the text; letters
        /// keeps its Letter symbols in order.
        /// </summary>
        public class Word
        {
            List<Symbol> symbols;
            List<Symbol> letters;

            public Word(List<Symbol> symbols)
            {
                // Both lists are new, so From can clear its buffer after building the word.
                this.symbols = new List<Symbol>(symbols);
                this.letters = symbols.FindAll(symbol => symbol.SymbolType == Symbol.Type.Letter);
            }

            /// <summary>
            /// Throws on a word with no letters; callers check HasLetters first.
            /// </summary>
            public Symbol FirstLetter()
            {
                return letters[0];
            }

            public Symbol RandomLetter()
            {
                // The int overload of Range excludes the upper bound, so the index is 0 to Count -
                // 1.
                return letters[UnityEngine.Random.Range(0, letters.Count)];
            }

            public bool HasLetters()
            {
                return LetterCount() > 0;
            }

            public int LetterCount()
            {
                return letters.Count;
            }

            public int SymbolCount()
            {
                return symbols.Count;
            }

            public List<Symbol> Symbols()
            {
                return symbols;
            }

            public List<Symbol> Letters()
            {
                return letters;
            }
        }

        List<Word> words;
        List<Symbol> symbols;
        /// <summary>
        /// How many letters stay hidden after the first reveal round; see
        /// NumberOfLettersToShowOnFirstIteration.
        /// </summary>
        int minLettersHidden;
        List<Symbol> letters;
        /// <summary>
        /// Reveal order; ShowALetter takes from the front.
        /// </summary>
        Queue<Symbol> lettersToAutocomplete;
        /// <summary>
        /// Letters the player may type into, in phrase order; cursorPosition indexes into this
        /// list.
        /// </summary>
        List<Symbol> editableLetters;
        /// <summary>
        /// Letters already revealed when PrepareToType ran.
        /// </summary>
        List<Symbol> autocompletedLetters;
        int cursorPosition;
        /// <summary>
        /// Set by Select so the next Erase clears the selected letter itself instead of the one
        /// before the cursor.
        /// </summary>
        bool isAboutToStartEditing;
        bool hasMarkedUnderscoresAlready;
        /// <summary>
        /// Filled only on the first MarkUnderscoresForWrongLetters call and then kept for Score.
        /// </summary>
        List<Symbol> correctlyTypedLettersBeforeMarkingWrongLetters;

        /// <summary>
        /// Letters must be collected before the reveal order is built from them.
        /// </summary>
        private PhraseInGameplay(List<Word> words, List<Symbol> symbols, int minLettersHidden)
        {
            this.words = words;
            this.symbols = symbols;
            this.minLettersHidden = minLettersHidden;

            FindLetters();
            PrecalculateLettersToAutocomplete();
        }

        /// <summary>
        /// Uppercases and trims, makes one Symbol per character and cuts words at spaces, hyphens
        /// and the end. Example: "well-known fact" gives symbols 0 to 14 and words "WELL-", "KNOWN"
        /// and "FACT", with the space at 10 a symbol in no word. Empty or all-space text gives no
        /// symbols and no words.
        /// </summary>
        public static PhraseInGameplay From(string text, int minLettersHidden)
        {
            text = text.ToUpper().Trim();

            List<Word> words = new List<Word>();
            List<Symbol> symbols = new List<Symbol>();

            if (text.Length > 0)
            {
                List<Symbol> symbolsInWord = new List<Symbol>();

                for (int position = 0; position < text.Length; position++)
                {
                    char character = text[position];

                    Symbol symbol = new Symbol(position, character);
                    symbols.Add(symbol);

                    // Spaces stay symbols for layout but never join a word.
                    if (Util.IsSpace(character))
                        continue;

                    symbolsInWord.Add(symbol);
                    // A hyphen stays with the word it ends.
                    if (position == text.Length - 1 || Util.IsSpace(text[position + 1]) || symbol.character == '-')
                    {
                        Word word = new Word(symbolsInWord);
                        words.Add(word);

                        symbolsInWord.Clear();
                    }
                }
            }

            return new PhraseInGameplay(words, symbols, minLettersHidden);
        }

        void FindLetters()
        {
            letters = symbols.FindAll(symbol => symbol.SymbolType == Symbol.Type.Letter);
        }

        /// <summary>
        /// Lists the phrase's letters in an order that spreads consecutive picks over different
        /// words. Each word's letters are shuffled, and a word with three or more letters gives one
        /// of them to a held-back pool that is used only after every word group is empty. Example:
        /// "AB CDE" gives two groups of two plus one held-back letter of CDE, so the first four
        /// picks come from the groups and the fifth from the pool.
        /// </summary>
        void PrecalculateLettersToAutocomplete()
        {
            lettersToAutocomplete = new Queue<Symbol>();

            List<Symbol> lettersWithoutRepeats = new List<Symbol>();
            List<List<Symbol>> lettersGroupedByWord = new List<List<Symbol>>();
            int numberOfWordsWithLetters = 0;

            List<Symbol> extraLetters = new List<Symbol>();
            List<Symbol> firstLetters = new List<Symbol>();

            foreach (Word word in Words)
            {
                if (!word.HasLetters())
                    continue;

                firstLetters.Add(word.FirstLetter());
                List<Symbol> lettersInWord = Util.Shuffle(new List<Symbol>(word.Letters()));
                if (lettersInWord.Count >= 3)
                {
                    extraLetters.Add(lettersInWord.First());
                    lettersInWord = lettersInWord.Skip(1).ToList();
                }
                lettersGroupedByWord.Add(lettersInWord);
                numberOfWordsWithLetters += 1;
            }

            // Shuffling the pool puts the held-back letters in random order too.
            extraLetters = Util.Shuffle(extraLetters);

            int latestWordWithLetters = -1;
            // One pick per phrase letter; the groups plus the pool hold that many letters, so the
            // pool covers what the groups lack.
            for (int i = 0; i < letters.Count(); i++)
            {
                if (lettersGroupedByWord.Count() > 0)
                {
                    int wordWithLetter;
                    // Redraws until the index differs from the previous pick's. Indices shift when
                    // an emptied group is removed, so this compares positions, not words.
                    if (lettersGroupedByWord.Count() > 1)
                    {
                        do
                        {
                            wordWithLetter = UnityEngine.Random.Range(0, lettersGroupedByWord.Count());
                        } while (wordWithLetter == latestWordWithLetters);
                    }
                    else
                    {
                        wordWithLetter = 0;
                    }
                    latestWordWithLetters = wordWithLetter;

                    Symbol nextLetter = lettersGroupedByWord[wordWithLetter].First();
                    lettersGroupedByWord[wordWithLetter].RemoveAt(0);
                    if (lettersGroupedByWord[wordWithLetter].Count() == 0)
                    {
                        // Drops an emptied group so later draws land only on words with letters
                        // left.
                        lettersGroupedByWord.RemoveAt(wordWithLetter);
                    }

                    lettersWithoutRepeats.Add(nextLetter);
                } else
                {
                    lettersWithoutRepeats.Add(extraLetters.First());
                    extraLetters.RemoveAt(0);
                }
            }

            // Makes sure at least one word's first letter is in the order, by swapping an entry
            // for the first letter of its word. A phrase with no letters has none to swap in.
            if (firstLetters.Count > 0 && lettersWithoutRepeats.Intersect(firstLetters).Count() == 0)
            {
                int i = UnityEngine.Random.Range(0, lettersWithoutRepeats.Count);
                Symbol currentLetter = lettersWithoutRepeats[i];
                lettersWithoutRepeats[i] = FirstLetterOfWordThatContains(currentLetter);
            }

            foreach (Symbol letter in lettersWithoutRepeats)
                lettersToAutocomplete.Enqueue(letter);
        }

        /// <summary>
        /// Returns null when the letter belongs to no word.
        /// </summary>
        Symbol FirstLetterOfWordThatContains(Symbol letter)
        {
            foreach (Word word in Words)
            {
                if (word.Letters().Contains(letter))
                    return word.FirstLetter();
            }
            return null;
        }

        Word LongestWord()
        {
            Word longestWord = words[0];
            foreach (Word word in words)
            {
                if (word.LetterCount() > longestWord.LetterCount())
                    longestWord = word;
            }

            return longestWord;
        }

        /// <summary>
        /// Queue.Dequeue throws on an empty queue, so there must be a queued letter left.
        /// </summary>
        public void ShowALetter()
        {
            Symbol showedALetter = lettersToAutocomplete.Dequeue();
            showedALetter.Autocomplete();
            onAutocomplete?.Invoke(showedALetter);
        }

        public List<Symbol> Symbols()
        {
            return symbols;
        }

        /// <summary>
        /// What counts depends on the phase: before PrepareToType the letters still hidden, after
        /// it the editable letters not autocompleted, and once wrong letters have been marked the
        /// letters that were correct at the first marking. Each adds pointsPerLetter times its
        /// multiplier; 10 points and multipliers 1, 1 and 2 give 40.
        /// </summary>
        public int Score()
        {
            List<Symbol> letters = new List<Symbol>();
            if (editableLetters == null)
            {
                letters = this.letters.FindAll(letter => letter.CurrentState == Symbol.State.Hidden);
            } else
            {
                if (hasMarkedUnderscoresAlready)
                {
                    letters = correctlyTypedLettersBeforeMarkingWrongLetters;
                } else
                {
                    letters = editableLetters.FindAll(letter => !autocompletedLetters.Contains(letter));
                }
            }

            int score = 0;
            // The rate depends on the phrase's total letter count, not on how many letters are
            // scored.
            int pointsPerLetter = Singleton<ScoringParameters>.Instance.PointsPerLetterSolvedForPhraseLength(this.letters.Count);
            foreach (Symbol letter in letters)
            {
                score += pointsPerLetter * letter.ScoreMultiplier();
            }

            return score;
        }

        public int NumberOfLetters()
        {
            return letters.Count;
        }

        public int NumberOfHiddenLetters()
        {
            return letters.FindAll(letter => letter.CurrentState == Symbol.State.Hidden).Count;
        }

        public int HiddenOrEditableLetterCount()
        {
            // IsEditable is false before PrepareToType, so at that point only hidden letters
            // count.
            return letters.Where(letter => letter.CurrentState == Symbol.State.Hidden || IsEditable(letter)).Count();
        }

        public int NumberOfAutocompletedLetters()
        {
            return letters.FindAll(letter => letter.CurrentState == Symbol.State.Autocompleted).Count;
        }

        /// <summary>
        /// Takes a list of the revealed letters, optionally hides them again, then makes every
        /// hidden letter editable and puts the cursor on the first. Erasing before the editable
        /// list is built is what puts the revealed letters into it in full-phrase mode.
        /// </summary>
        public void PrepareToType(bool typeFullPhrases)
        {
            autocompletedLetters = letters.FindAll(letter => letter.CurrentState == Symbol.State.Autocompleted);
            if (typeFullPhrases)
            {
                foreach (Symbol letter in autocompletedLetters)
                {
                    letter.Erase();
                }
            }
            editableLetters = new List<Symbol>(letters.FindAll(letter => letter.CurrentState == Symbol.State.Hidden));
            SetCursorPosition(0);
        }

        public List<Word> Words
        {
            get { return words; }
        }

        public bool CanType()
        {
            // A cursor past the last editable letter means every slot is filled; Type needs this
            // to be true because CurrentLetter is null beyond the list.
            return cursorPosition < editableLetters.Count;
        }

        /// <summary>
        /// Clears the selection flag, so a following Erase removes the letter just before the
        /// cursor.
        /// </summary>
        public void Type(char character)
        {
            isAboutToStartEditing = false;
            CurrentLetter.Typed(character);
            SetCursorPosition(cursorPosition + 1);
        }

        public bool CanErase()
        {
            // A fresh selection allows erasing even at position 0.
            return (isAboutToStartEditing || cursorPosition > 0);
        }

        /// <summary>
        /// IndexOf gives -1 for a letter that is not editable; CurrentLetter is then null and
        /// ShowCursor does nothing.
        /// </summary>
        public void Select(Symbol letter)
        {
            isAboutToStartEditing = true;
            SetCursorPosition(editableLetters.IndexOf(letter));
            ShowCursor();
        }

        /// <summary>
        /// Right after Select, a filled selected letter is erased in place and the cursor stays;
        /// otherwise the letter before the cursor is erased and the cursor moves back onto it.
        /// </summary>
        public void Erase()
        {
            if (isAboutToStartEditing && CurrentLetter.CurrentState != Symbol.State.Hidden)
            {
                CurrentLetter.Erase();
            }
            else if (cursorPosition > 0)
            {
                editableLetters[cursorPosition - 1].Erase();
                SetCursorPosition(cursorPosition - 1);
                ShowCursor();

            }
            isAboutToStartEditing = false;
        }

        /// <summary>
        /// Hides every typed editable letter, then rebuilds the reveal queue so it keeps only
        /// letters that are hidden now, in their old order.
        /// </summary>
        public void EraseEditableLetters()
        {
            foreach (Symbol letter in editableLetters)
            {
                if (letter.CurrentState == Symbol.State.Typed)
                    letter.Erase();
            }

            RecalculateLettersToAutocomplete();
        }

        public void CleanUpEditabeLetters()
        {
            editableLetters = null;
        }

        /// <summary>
        /// Carries the blink over: if the old letter was blinking, the letter at the new position
        /// starts blinking. Out of range, nothing blinks.
        /// </summary>
        void SetCursorPosition(int position)
        {
            bool wasBlinking = CurrentLetter != null && CurrentLetter.IsBlinking();
            HideCursor();
            cursorPosition = position;
            if (wasBlinking)
                ShowCursor();
        }

        Symbol CurrentLetter
        {
            // Null for any position outside the list, including -1 from Select.
            get { return (cursorPosition >= 0 && cursorPosition < editableLetters.Count() ? editableLetters[cursorPosition] : null); }
        }

        /// <summary>
        /// A letter never typed holds '\0' and fails; an empty list passes, since All is true on no
        /// elements.
        /// </summary>
        public bool AreLettersTypedCorrectly()
        {
            return editableLetters.All(letter => letter.typedCharacter == letter.character);
        }

        /// <summary>
        /// Needs a hidden editable letter; it goes through Select and Type with the correct
        /// character, so the cursor ends just past it.
        /// </summary>
        public void AutocompleteFirstHiddenLetter()
        {
            Symbol symbol = editableLetters.Find(l => l.CurrentState == Symbol.State.Hidden);
            this.Select(symbol);
            this.Type(symbol.character);
        }

        public void MarkAutocompletedLetters(Color32 color)
        {
            foreach (Symbol letter in letters.FindAll(letter => letter.CurrentState == Symbol.State.Autocompleted))
            {
                letter.MarkCharacter(color);
            }
        }

        /// <summary>
        /// Narrows editing to the wrong letters: old underscores are cleared, and editableLetters
        /// is refilled with typed letters whose character is wrong, each marked in color.
        /// </summary>
        public void MarkUnderscoresForWrongLetters(Color32 color)
        {
            // Must run before Clear, since it walks editableLetters.
            UnmarkAllUnderscores();
            editableLetters.Clear();
            if (!hasMarkedUnderscoresAlready)
                correctlyTypedLettersBeforeMarkingWrongLetters = new List<Symbol>();
            foreach (Symbol letter in letters)
            {
                if (letter.CurrentState == Symbol.State.Typed)
                {
                    if (letter.typedCharacter == letter.character)
                    {
                        if (!hasMarkedUnderscoresAlready)
                            correctlyTypedLettersBeforeMarkingWrongLetters.Add(letter);
                    }
                    else
                    {
                        letter.MarkUnderscore(color);
                        editableLetters.Add(letter);
                    }
                }
            }

            hasMarkedUnderscoresAlready = true;
        }

        /// <summary>
        /// Keeps queue order and drops letters already revealed or typed.
        /// </summary>
        public void RecalculateLettersToAutocomplete()
        {
            lettersToAutocomplete = new Queue<Symbol>(lettersToAutocomplete.Where(letter => letter.CurrentState == Symbol.State.Hidden));
        }

        public void UnmarkAllUnderscores()
        {
            foreach (Symbol letter in editableLetters)
                letter.UnmarkUnderscore();
        }

        public int MinLettersHidden()
        {
            return minLettersHidden;
        }

        public void ShowCursor()
        {
            if (cursorPosition >= 0 && cursorPosition < editableLetters.Count)
                CurrentLetter.Blink();
        }

        public void HideCursor()
        {
            if (CurrentLetter != null)
                CurrentLetter.StopBlink();
        }

        public bool IsEditable(Symbol symbol)
        {
            return editableLetters == null ? false : editableLetters.Contains(symbol);
        }

        public Symbol FirstEditableLetter()
        {
            return editableLetters.First();
        }

        public void Complete()
        {
            foreach (Symbol letter in editableLetters)
                letter.Complete();
        }

        /// <summary>
        /// Letters revealed before the player starts; 8 letters and minLettersHidden 3 give 5.
        /// Negative when minLettersHidden exceeds the letter count.
        /// </summary>
        public int NumberOfLettersToShowOnFirstIteration()
        {
            return NumberOfLetters() - MinLettersHidden();
        }

        public void StopFlashingLetters()
        {
            foreach (Symbol letter in letters)
                letter.StopFlashing();
        }

        /// <summary>
        /// A new list each time, so changes to it do not affect the phrase.
        /// </summary>
        public List<Symbol> AllLetters
        {
            get { return new List<Symbol>(letters); }
        }

        /// <summary>
        /// A new list of the first NumberOfLettersToShowOnFirstIteration queued letters, empty for
        /// zero or a negative count; callers such as powerup builders may edit it freely.
        /// </summary>
        public List<Symbol> LettersToAutocompleteOnFirstIteration
        {
            get { return new List<Symbol>(lettersToAutocomplete.Take(NumberOfLettersToShowOnFirstIteration())); }
        }
    }
}
