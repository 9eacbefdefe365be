/*
 * Turns a parenthesised expression string into a tree of terms by recursive descent. getTerm finds
 * the first known word directly inside the outermost parentheses and strips that pair of
 * parentheses. The matching resolver's createTerm then builds the node from the text before and
 * after the word, parsing operands again through getTerm when it needs them. Subclasses supply
 * their word through getWord, and the static resolvers table fixes which words exist and the order
 * they are tried in. All ranges are inclusive indices into the one char array made from the input
 * string.
 */
using System;

namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
    /// <summary>
    /// Parses fuzzy expressions such as "((x) AND (y))" or "(NOT (x))" into term trees.
    /// </summary>
    public abstract class BCFuzzyTermResolver
    {
        /// <summary>
        /// Order matters: at each character the collected text is compared with these words in this
        /// order, and the first equal word wins.
        /// </summary>
        private static BCFuzzyTermResolver[] resolvers = new BCFuzzyTermResolver[]{
            BCAndFuzzyTerm.resolver,
            BCOrFuzzyTerm.resolver,
            BCNotFuzzyTerm.resolver,
            BCVeryFuzzyTerm.resolver,
            BCFairlyFuzzyTerm.resolver,
            BCSetFuzzyTerm.resolver
        };

        public abstract char[] getWord();

        public abstract BCFuzzyTerm createTerm(char[] term, int exp_1_start, int exp_1_end, int exp_2_start, int exp_2_end, BCFuzzyModule module);

        public static BCFuzzyTerm getTerm(string term, BCFuzzyModule module)
        {
            // The end index is inclusive, hence Length - 1; an empty string gives end -1, so the
            // scan in findOperator never runs and it throws.
            return getTerm(term.ToCharArray(), 0, term.Length - 1, module);
        }

        protected static BCFuzzyTerm getTerm(char[] term, int start, int end, BCFuzzyModule module)
        {
            int opStart;
            int opEnd;
            BCFuzzyTermResolver resolver;
            findOperator(term,start,end,out opStart,out opEnd, out resolver);

            int term_start;
            int term_end;
            removeParenthesys(term, start, end, out term_start, out term_end);

            // Operands are passed as inclusive ranges: the left one runs from just inside the
            // opening parenthesis to the character before the word, and the right one from after
            // the word to just before the closing parenthesis. For "(FAIRLY (x))" the word spans
            // 1..6 and the parentheses sit at 0 and 11, so the left range is 1..0 (empty) and the
            // right one is 7..10, " (x)".
            return resolver.createTerm(term, term_start, opStart-1, opEnd+1, term_end, module);
        }

        /// <summary>
        /// Finds the first '(' scanning forward from start and the last ')' scanning back from end,
        /// without checking that the two pair with each other, and returns the range strictly
        /// between them; if either is missing it throws.
        /// </summary>
        protected static void removeParenthesys(char[] term, int start, int end, out int newStart, out int newEnd)
        {
            int newStartIndex;
            bool found_1 = false;
            // The forward scan stops before end and the backward scan stops before start, so the
            // same edge character can never serve as both parentheses.
            for (newStartIndex = start; newStartIndex < end; newStartIndex++)
            {
                if (term[newStartIndex] == '(')
                {
                    found_1 = true;
                    break;
                }
            }
            if (!found_1)
            {
                throw new Exception("expression '" + new string(term) + "' has an invalid part: '" + new string(term, start, end - start) + "'; no open parenthesys found");
            }

            int newEndIndex;
            bool found_2 = false;
            for (newEndIndex = end; newEndIndex > start; newEndIndex--)
            {
                if (term[newEndIndex] == ')')
                {
                    found_2 = true;
                    break;
                }
            }
            if (!found_2)
            {
                throw new Exception("expression '" + new string(term) + "' has an invalid part: '" + new string(term, start, end - start) + "'; no close parenthesys found");
            }
            // The +1 and -1 drop the parentheses themselves, so "(x)" at 0..2 yields 1..1.
            newStart = newStartIndex + 1;
            newEnd = newEndIndex - 1;
        }

        /// <summary>
        /// Scans left to right, tracking depth relative to start, and collects letters only at
        /// depth one, directly inside the outer pair; parentheses and spaces reset the collected
        /// text, so a word must be contiguous.
        /// </summary>
        public static void findOperator(char[] term, int start, int end, out int opStart, out int opEnd, out BCFuzzyTermResolver resolver)
        {
            // If more than six letters pile up at depth one without any word matching along the
            // way, the write goes past these six slots and throws IndexOutOfRangeException.
            char[] buffer = new char[6];
            int bufferIndex = 0;

            int parenthesisi = 0;
            for(int i = start; i <= end; i++){
                if (term[i] == '(' || term[i] == ')' || term[i] == ' ')
                {
                    bufferIndex = 0;
                    if (term[i] == '(')
                    {
                        parenthesisi++;
                    }
                    if (term[i] == ')')
                    {
                        parenthesisi--;
                    }
                    continue;
                }
                // Letters nested deeper belong to operands and are skipped, which keeps an
                // operand's own word from being picked at this level.
                if (parenthesisi != 1)
                {
                    continue;
                }
                buffer[bufferIndex] = term[i];
                bufferIndex++;
                // Every prefix is tested as it grows, so the first word that any resolver matches
                // is returned even if more letters follow it.
                resolver = isOperatorRecognized(buffer, bufferIndex);
                if (resolver != null)
                {
                    // opStart backs up over the collected letters: ending at i = 6 with six
                    // letters gives opStart 1 and opEnd 6.
                    opStart = i - bufferIndex + 1;
                    opEnd = i;
                    return;
                }
            }
            throw new Exception("Couldn't find an operator in expression " + new string(term));
        }

        private static BCFuzzyTermResolver isOperatorRecognized(char[] buffer, int bufferLenght)
        {
            for (int i = 0; i < resolvers.Length; i++)
            {
                if (match(buffer, bufferLenght, resolvers[i].getWord()))
                {
                    return resolvers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Equal only when the collected length equals the word length and every character matches
        /// exactly, so the comparison is case-sensitive.
        /// </summary>
        private static bool match(char[] buffer, int bufferLenght, char[] word)
        {
            if (bufferLenght == word.Length)
            {
                for (int i = 0; i < word.Length; i++)
                {
                    if (buffer[i] != word[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
