/*
 * Parses and rolls dice written as "NdM", where N is the number of six-sided dice and M is a flat
 * modifier added to the total. Dice holds the two numbers and gives their bounds, average and
 * normalized sum. Roll returns a RollResult, which carries the total plus a crit flag and converts
 * implicitly to int or string, so callers can use it as a plain number.
 */
using System;
using UnityEngine;



    public struct RollResult
    {
        public int value;
        public bool crit;

        public static implicit operator int(RollResult rr)
        {
            return rr.value;
        }
        public static implicit operator string(RollResult rr)
        {
            return rr.value.ToString();
        }

        public override string ToString()
        {
            return value + "";
        }

        public static RollResult operator +(RollResult rr, RollResult rr2)
        {
            RollResult toReturn;
            toReturn.value = rr.value + rr2.value;
            // A sum counts as a crit if either part was one.
            toReturn.crit = rr.crit || rr2.crit;
            return toReturn;
        }

        public static RollResult operator +(RollResult rr, int i)
        {
            RollResult toReturn;
            toReturn.value = rr.value + i;
            toReturn.crit = rr.crit;
            return toReturn;
        }

        public static RollResult operator +(int i, RollResult rr)
        {
            RollResult toReturn;
            toReturn.value = rr.value + i;
            toReturn.crit = rr.crit;
            return toReturn;
        }
    }

    public class Dice
    {
        int numDice;
        int pips;
        public int NumDice { get { return numDice; } }
        public int Pips { get { return pips; } }

        public Dice()
        {

        }

        /// <summary>
        /// Lets a string such as "2D2" be passed wherever a Dice is expected.
        /// </summary>
        public static implicit operator Dice(string d)
        {
            return new Dice(d);
        }


        public Dice(int n, int p)
        {
            numDice = n;
            pips = p;
        }

        public Dice(string d)
        {
            if (string.IsNullOrEmpty(d))
            {
                return;
            }
            d = d.ToUpper();
            // Requires at least one character before the D: "D6" logs an error and leaves 0 dice
            // and 0 pips.
            if (d.IndexOf('D') > 0)
            {
                string realD = d.Substring(0, d.IndexOf('D'));
                string modD = "0";
                // A string that ends at the D, such as "3D", keeps the modifier at 0.
                if (d.Length > realD.Length + 1)
                {
                    modD = d.Substring(d.IndexOf('D') + 1);

                }
                if (!int.TryParse(realD, out numDice) || !int.TryParse(modD, out pips))
                {
                    Debug.Log("Invalid dice format: " + d);
                    return;
                }

            }
            else
            {
                Debug.Log("Invalid dice format: " + d);
            }
        }

        public int Min()
        {
            return numDice + pips;
        }

        public int Max()
        {
            return numDice * 6 + pips;
        }

        public int Avg()
        {
            return Mathf.RoundToInt(numDice * 3.5f) + pips;
        }

        public Dice Add(Dice toAdd)
        {
            int numDice = this.numDice;
            int pips = this.pips;
            numDice += toAdd.NumDice;
            pips += toAdd.Pips;
            // Folds every 3 excess pips into one die. For example, 1D2 plus 2D3 gives 3 dice and 5
            // pips, which becomes 4D2; likewise, -4 pips becomes one die fewer and -1 pips.
            while (pips > 3)
            {
                pips -= 3;
                numDice++;
            }
            while (pips < -3)
            {
                numDice--;
                pips += 3;
            }
            return new Dice(numDice, pips);
        }


        public static RollResult Roll(Dice d)
        {
            return d.Roll();
        }

        public RollResult Roll()
        {
            RollResult r = new RollResult();
            int total = 0;
            bool crit = false;
            // Whenever a pass shows any 6, all numDice dice are rolled again and added, and the
            // result is flagged as a crit. For example, 2D1 rolling 6 and 3, then 2 and 4, gives
            // 16 with crit set.
            do
            {
                if (crit)
                {
                    r.crit = true;
                    crit = false;
                }
                for (int i = 0; i < numDice; i++)
                {
                    int roll = UnityEngine.Random.Range(1, 7);
                    if (roll == 6)
                    {
                        crit = true;
                    }
                    total += roll;
                }
            } while (crit);


            r.value = total + pips;
            return r;
        }
    }
