/*
 * Moves program data between the editor and the embedded device, keeps favorite and standard
 * program slots in step with the active program, rates how closely the active program matches
 * stored programs, and reads or writes program sets through the library. The two Send methods fill
 * communication buffers from dOutputMatrix and ACTIVE_PROG.TransitionMatrix and hand them to
 * _oAPScom. The Compare methods check ACTIVE_PROG field by field in three groups, a timing group
 * and the transition matrix, and return a four-bit mask plus per-group counts.
 * FuzzyCompareProgram2ActiveProgram runs one of them over a program array and keeps the best
 * candidates in a ProgramsGroup. The library methods all work on the shared Programs object by
 * setting its LibraryValueSetType, and often its name, before each read, query or registration, so
 * each call overwrites what the previous one set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.ELNOREN.Data;

using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.OBComParser;

namespace MELTAZA.ELNOREN.BaseEditor
{
    public partial class GARMENIXEdBASE : BaseTab, ICustomComLayer, ICommonCustomComLayer, IFapiValueExchange
    {
        #region "FAPI Interface Functions "
        /// <summary>Convert a Fractional value to double format</summary>
        /// <param name="value">A short containing a fractional scaled value representation </param>
        public Double ConvertFractionalValueToDouble(Int16 value)
        {
            // Scales by 1/1024, so the raw value is a fixed-point number with ten fraction bits:
            // 512 gives 0.5, -1024 gives -1.0, and the whole Int16 range maps to -32.0 up to just
            // under 32.0.
            return value / 1024.0;
        }

        /// <summary>Convert a double  to Fractional value format</summary>
        /// <param name="value">the double representation that will be converted to fractional scaled representation </param>
        public Int16 ConvertDoubleValueToFractional(Double value)
        {
            // Inverse of the conversion above: it multiplies by 1024 and casts, which truncates
            // toward zero, so 0.75 gives 768 and 0.0005 gives 0. Inputs must lie from -32.0 to
            // just under 32.0 for the product to fit in an Int16.
            return (Int16)(value * 1024.0);
        }


        /// <summary>Update output Matrix with custom values</summary>
        public void SendOutputMatrixToEmbedded(UseWhichChannelAndWhichButtonText usechannel)
        {
            // Running write position into byaOM, shared by both rows of the nested loop below.
            int i = 0;
            // Without a buffer nothing is sent, and the changed flag at the end is left untouched.
            if (_oAPScom.Buffer.byaOM == null)
                return;

            // Flattens dOutputMatrix row by row: row 0 fills positions 0 to nSwitches-1 and row 1
            // follows directly, so byaOM must hold at least 2 * nSwitches entries. With nSwitches
            // = 13, row 1 starts at position 13.
            for (int s = 0; s < 2; s++)
            {
                for (int c = 0; c < nSwitches; c++)
                {
                    _oAPScom.Buffer.byaOM[i++] = dOutputMatrix[s, c];
                }
            }
            // For CH1_Oeffnen the first two columns of each row go out in swapped order,
            // overwriting what the loop wrote at positions 0, 1, 13 and 14. The fixed positions 13
            // and 14 hold row 1's first two entries only when nSwitches is 13.
            if (usechannel == UseWhichChannelAndWhichButtonText.CH1_Oeffnen)
            {
                _oAPScom.Buffer.byaOM[0] = dOutputMatrix[0, 1];
                _oAPScom.Buffer.byaOM[1] = dOutputMatrix[0, 0];
                _oAPScom.Buffer.byaOM[13] = dOutputMatrix[1, 1];
                _oAPScom.Buffer.byaOM[14] = dOutputMatrix[1, 0];
            }
            // The buffer is handed to the communication layer only after all reordering is done.
            _oAPScom.MatrixOutputSet(_oAPScom.Buffer.byaOM);
            // Set only when a send has actually taken place.
            SteuerCustomValuesChangedthisLocal = true;
        }
        /// <summary>Convert internal transition matrix table into protocol format</summary>
        public void SendTransitionMatrixToEmbedded()
        {
            // k is the flat write position in byaSTM. It advances on every cell, whether written
            // or skipped, so it stays equal to i * n + j.
            int i = 0, j = 0, k = 0;

            if (_oAPScom.Buffer.byaSTM == null)
                return;

            // Loop bounds come from the communication layer, not from the size of
            // ACTIVE_PROG.TransitionMatrix, so byaSTM needs m * n bytes.
            int m = _oAPScom.MatrixDim_Events;
            int n = _oAPScom.MatrixDim_States;

            // A cell is copied only for the first seven events and first two states, and only
            // while k is below 2 * (i + 1). When n is 2, k equals 2i + j, so that test always
            // holds and every cell of rows 0 to 6 is written. Skipped cells only advance k and
            // keep whatever byaSTM already held.
            for (i = 0; i < m; i++)
                for (j = 0; j < n; j++)
                    if (k < 2 * (i + 1) && i < 7 && j < 2)
                    {
                        // Non-zero entries are sent minus one, so a 3 becomes 2. A zero entry is
                        // sent as the column index j, so 0 in column 1 becomes 1.
                        if (ACTIVE_PROG.TransitionMatrix[i, j] == 0)
                        {
                            _oAPScom.Buffer.byaSTM[k++] = (byte)j;
                        }
                        else
                        {
                            _oAPScom.Buffer.byaSTM[k++] = (byte)(ACTIVE_PROG.TransitionMatrix[i, j] - 1);
                        }
                    }
                    else
                    {
                        k++;
                    }
            /// register matrix content with communication class
            _oAPScom.MatrixStateTransitionSet(_oAPScom.Buffer.byaSTM);
        }
        #endregion

        #region "Favorite program administration"

        /// <summary>
        /// Stores ACTIVE_PROG in the favorite slot, then stamps that slot with the current time and
        /// an internal name built from the one-based slot number: index 0 gives F1 and index 4
        /// gives F5. The index must be valid for FAVORITE_PROGS.
        /// </summary>
        public void CopyActiveProgramToFavorite(int favoriteProgIndex)
        {
            FAVORITE_PROGS[favoriteProgIndex] = ACTIVE_PROG;
            FAVORITE_PROGS[favoriteProgIndex].DateAndTime = DateTime.Now;
            FAVORITE_PROGS[favoriteProgIndex].InternalProgramName = "F" + (favoriteProgIndex + 1).ToString();
        }

        /// <summary>
        /// Loads a favorite into ACTIVE_PROG only if its slot is marked active. Otherwise it
        /// returns false and ACTIVE_PROG is left as it was.
        /// </summary>
        public Boolean GetActiveProgramFromFavorite(int favoriteProgIndex)
        {
            if (FAVORITE_PROGS[favoriteProgIndex].IsActive)
            {
                ACTIVE_PROG = FAVORITE_PROGS[favoriteProgIndex];
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike the favorite version, no IsActive check is made, and the standard slot is taken
        /// as it is.
        /// </summary>
        public void GetActiveProgramFromStandardProgram(int stdProgIndex)
        {
            ACTIVE_PROG = STANDARD_PROGS[stdProgIndex];
        }

        /// <summary>
        /// An inactive favorite never counts as equal, whatever its fields hold. Otherwise the
        /// result is OBProgram's Equals.
        /// </summary>
        public Boolean CompareActiveProgramToFavorite(int favoriteProgIndex)
        {
            if (!FAVORITE_PROGS[favoriteProgIndex].IsActive) 
                return false;

            return ACTIVE_PROG.Equals(FAVORITE_PROGS[favoriteProgIndex]);
        }

        /// <summary>
        /// Rates ACTIVE_PROG against prg[stdProgIndex]. Bit 8 of the result means every compared
        /// matrix cell matched, bit 4 that the common group (CH1 through SoundOnSwitching_CH2)
        /// matched, bit 2 the yellow group (Steuerungsmethode through CocoSchwelleCH2) and bit 1
        /// the four timing fields. A program matching in everything except one timing field gives 8
        /// + 4 + 2 = 14. The ref parameters receive per-group match counts, and their incoming
        /// values are ignored.
        /// </summary>
        public Int32 CompareActiveProgramToProgram(OBProgram[] prg, Int32 stdProgIndex, Boolean IsFavorite, ref Byte b_cnt, ref Byte a_cnt, ref Byte y_cnt, ref Byte g_cnt)
        {
            Boolean AreCommonAttributesTheSame = true;
            Boolean AreYellowAttributesTheSame = true;
            Boolean AreAmberAttributesTheSame = true;
            Boolean AreGreenAttributesTheSame = true;
            Byte greenCount = 0;
            Byte yellowCount = 0;
            Byte amberCount = 0;
            Byte blueCount = 0;

            // Common group: each matching field adds one to greenCount and any mismatch clears the
            // common flag, so greenCount ends between 0 and 4.
            if (!ACTIVE_PROG.CH1.Equals(prg[stdProgIndex].CH1))
                AreCommonAttributesTheSame = false;
            else
                greenCount++;

            if (!ACTIVE_PROG.Geschwindigkeitsbegrenzung.Equals(prg[stdProgIndex].Geschwindigkeitsbegrenzung))
                AreCommonAttributesTheSame = false;
            else
                greenCount++;

            if (!ACTIVE_PROG.SoundOnSwitching_CH1.Equals(prg[stdProgIndex].SoundOnSwitching_CH1))
                AreCommonAttributesTheSame = false;
            else
                greenCount++;

            if (!ACTIVE_PROG.SoundOnSwitching_CH2.Equals(prg[stdProgIndex].SoundOnSwitching_CH2))
                AreCommonAttributesTheSame = false;
            else
                greenCount++;

            // Yellow group: the eleven fields from Steuerungsmethode to CocoSchwelleCH2. Any
            // mismatch clears the yellow flag.
            if (!ACTIVE_PROG.Steuerungsmethode.Equals(prg[stdProgIndex].Steuerungsmethode))
                AreYellowAttributesTheSame = false;
            else
                yellowCount += 10;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH1.Equals(prg[stdProgIndex].ObereArbeitsbereichSchwelle_AUF_CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH1.Equals(prg[stdProgIndex].ObereArbeitsbereichSchwelle_ZU_CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH2.Equals(prg[stdProgIndex].ObereArbeitsbereichSchwelle_AUF_CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH2.Equals(prg[stdProgIndex].ObereArbeitsbereichSchwelle_ZU_CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.Boost_CH1.Equals(prg[stdProgIndex].Boost_CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.Boost_CH2.Equals(prg[stdProgIndex].Boost_CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.Schwelle_2u4CH1.Equals(prg[stdProgIndex].Schwelle_2u4CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.Schwelle_2u4CH2.Equals(prg[stdProgIndex].Schwelle_2u4CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.CocoSchwelleCH1.Equals(prg[stdProgIndex].CocoSchwelleCH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.CocoSchwelleCH2.Equals(prg[stdProgIndex].CocoSchwelleCH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            // Amber group: four timing fields, each match adding one to amberCount, so it ends
            // between 0 and 4.
            if (!ACTIVE_PROG.MyoUmschaltzeit.Equals(prg[stdProgIndex].MyoUmschaltzeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount++;

            if (!ACTIVE_PROG.LangesAufUmschaltzeit.Equals(prg[stdProgIndex].LangesAufUmschaltzeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount++;

            if (!ACTIVE_PROG.NeutralPositionszeit.Equals(prg[stdProgIndex].NeutralPositionszeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount++;

            if (!ACTIVE_PROG.RueckSchaltzeit.Equals(prg[stdProgIndex].RueckSchaltzeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount++;

            // The matrix is compared only for favorites or when a preset exists at this index.
            // Otherwise bit 8 is off and blueCount stays 0. Favorites are checked against their
            // own stored matrix, and other programs against the preset at the same index.
            if (stdProgIndex < PresetTransitionMatrix.GetLength(0) || IsFavorite)
            {
                int[,] a = new int[7, 2];
                if (IsFavorite)
                    a = (int[,])prg[stdProgIndex].TransitionMatrix.Clone();
                else
                    a = (int[,])PresetTransitionMatrix[stdProgIndex].Clone();

                int[,] b = new int[7, 2];
                b = (int[,])ACTIVE_PROG.TransitionMatrix.Clone();

                // Rows come from the reference matrix and columns from the active one, so both
                // must have at least those sizes. Every cell is checked without stopping, so
                // blueCount is the total of matching cells, up to 14 for 7 by 2 matrices.
                for (int i = 0; i < a.GetLength(0); i++)
                    for (int j = 0; j < b.GetLength(1); j++)
                        if (a[i, j] == b[i, j])
                            blueCount++;
                        else
                            AreGreenAttributesTheSame = false;
            }
            else AreGreenAttributesTheSame = false;

            b_cnt = blueCount;
            a_cnt = amberCount;
            y_cnt = yellowCount;
            g_cnt = greenCount;
            return (AreGreenAttributesTheSame == true ? 8 : 0) + (AreCommonAttributesTheSame == true ? 4 : 0) + (AreYellowAttributesTheSame == true ? 2 : 0) + (AreAmberAttributesTheSame == true ? 1 : 0);
        }

        /// <summary>
        /// Uses the same grouping and result bits as CompareActiveProgramToProgram, but compares
        /// against STANDARD_PROGS. Here each matching yellow field adds exactly one, so yellowCount
        /// ranges from 0 to 11.
        /// </summary>
        public Int32 CompareActiveProgramToStandardProgram(Int32 stdProgIndex, ref Byte b_cnt, ref Byte a_cnt, ref Byte y_cnt, ref Byte g_cnt)
        {
            Boolean AreCommonAttributesTheSame = true;
            Boolean AreYellowAttributesTheSame = true;
            Boolean AreAmberAttributesTheSame = true;
            Boolean AreGreenAttributesTheSame = true;
            Byte greenCount = 0;
            Byte yellowCount = 0;
            Byte amberCount = 0;
            Byte blueCount = 0;

            if (!ACTIVE_PROG.CH1.Equals(STANDARD_PROGS[stdProgIndex].CH1))
                AreCommonAttributesTheSame = false;
            else
                greenCount++;

            if (!ACTIVE_PROG.Geschwindigkeitsbegrenzung.Equals(STANDARD_PROGS[stdProgIndex].Geschwindigkeitsbegrenzung))
                AreCommonAttributesTheSame = false;
            else
                greenCount++;

            if (!ACTIVE_PROG.SoundOnSwitching_CH1.Equals(STANDARD_PROGS[stdProgIndex].SoundOnSwitching_CH1))
                AreCommonAttributesTheSame = false;
            else
                greenCount++;

            if (!ACTIVE_PROG.SoundOnSwitching_CH2.Equals(STANDARD_PROGS[stdProgIndex].SoundOnSwitching_CH2))
                AreCommonAttributesTheSame = false;
            else
                greenCount++;

            if (!ACTIVE_PROG.Steuerungsmethode.Equals(STANDARD_PROGS[stdProgIndex].Steuerungsmethode))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH1.Equals(STANDARD_PROGS[stdProgIndex].ObereArbeitsbereichSchwelle_AUF_CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH1.Equals(STANDARD_PROGS[stdProgIndex].ObereArbeitsbereichSchwelle_ZU_CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH2.Equals(STANDARD_PROGS[stdProgIndex].ObereArbeitsbereichSchwelle_AUF_CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH2.Equals(STANDARD_PROGS[stdProgIndex].ObereArbeitsbereichSchwelle_ZU_CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.Boost_CH1.Equals(STANDARD_PROGS[stdProgIndex].Boost_CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.Boost_CH2.Equals(STANDARD_PROGS[stdProgIndex].Boost_CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.Schwelle_2u4CH1.Equals(STANDARD_PROGS[stdProgIndex].Schwelle_2u4CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.Schwelle_2u4CH2.Equals(STANDARD_PROGS[stdProgIndex].Schwelle_2u4CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.CocoSchwelleCH1.Equals(STANDARD_PROGS[stdProgIndex].CocoSchwelleCH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.CocoSchwelleCH2.Equals(STANDARD_PROGS[stdProgIndex].CocoSchwelleCH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount++;

            if (!ACTIVE_PROG.MyoUmschaltzeit.Equals(STANDARD_PROGS[stdProgIndex].MyoUmschaltzeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount++;

            if (!ACTIVE_PROG.LangesAufUmschaltzeit.Equals(STANDARD_PROGS[stdProgIndex].LangesAufUmschaltzeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount++;

            if (!ACTIVE_PROG.NeutralPositionszeit.Equals(STANDARD_PROGS[stdProgIndex].NeutralPositionszeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount++;

            if (!ACTIVE_PROG.RueckSchaltzeit.Equals(STANDARD_PROGS[stdProgIndex].RueckSchaltzeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount++;

            // The matrix is compared only when Umschaltmethode, as an int, is from 1 to 5 and a
            // preset exists for this index. Any other case leaves bit 8 off and blueCount at 0.
            if ((int)ACTIVE_PROG.Umschaltmethode > 0 && (int)ACTIVE_PROG.Umschaltmethode < 6
                                                                                                       && stdProgIndex < PresetTransitionMatrix.GetLength(0))
            {
                int[,] a = new int[7, 2];
                a = (int[,])PresetTransitionMatrix[stdProgIndex].Clone();

                int[,] b = new int[7, 2];
                b = (int[,])ACTIVE_PROG.TransitionMatrix.Clone();

                // The scan stops at the first mismatch: break ends the row and the cleared flag
                // ends the outer loop. So blueCount counts the matching cells before the first
                // difference in row order; a first mismatch at row 2, column 1 gives 2 + 2 + 1 =
                // 5.
                for (int i = 0; i < a.GetLength(0) && AreGreenAttributesTheSame; i++)
                    for (int j = 0; j < b.GetLength(1); j++)
                        if (a[i, j] == b[i, j])
                            blueCount++;
                        else
                        {
                            AreGreenAttributesTheSame = false;
                            break;
                        }
            }
            else AreGreenAttributesTheSame = false;

            b_cnt = blueCount;
            a_cnt = amberCount;
            y_cnt = yellowCount;
            g_cnt = greenCount;
            return (AreGreenAttributesTheSame == true ? 8 : 0) + (AreCommonAttributesTheSame == true ? 4 : 0) + (AreYellowAttributesTheSame == true ? 2 : 0) + (AreAmberAttributesTheSame == true ? 1 : 0);
        }

        /// <summary>
        /// Compares ACTIVE_PROG with TEMP_PROG using the same groups and bits, but each count
        /// starts at its group's size and drops by one per match, so the counts report mismatches
        /// instead. Three matching common fields leave g_cnt at 1, and a fully equal program gives
        /// 0 in every count and 15 as the result.
        /// </summary>
        public Int32 CompareActiveProgramToTempProgram(ref Byte b_cnt, ref Byte a_cnt, ref Byte y_cnt, ref Byte g_cnt)
        {
            Boolean AreCommonAttributesTheSame = true;
            Boolean AreYellowAttributesTheSame = true;
            Boolean AreAmberAttributesTheSame = true;
            Boolean AreGreenAttributesTheSame = true;
            // The starting values 4, 3 + 8 = 11, 4 and 14 are the sizes of the common, yellow and
            // amber groups and the cell count of a 7 by 2 matrix.
            Byte greenCount = 4;
            Byte yellowCount = 3 + 8;
            Byte amberCount = 4;
            Byte blueCount = 14;

            if (!ACTIVE_PROG.CH1.Equals(TEMP_PROG.CH1))
                AreCommonAttributesTheSame = false;
            else
                greenCount--;

            if (!ACTIVE_PROG.Geschwindigkeitsbegrenzung.Equals(TEMP_PROG.Geschwindigkeitsbegrenzung))
                AreCommonAttributesTheSame = false;
            else
                greenCount--;

            if (!ACTIVE_PROG.SoundOnSwitching_CH1.Equals(TEMP_PROG.SoundOnSwitching_CH1))
                AreCommonAttributesTheSame = false;
            else
                greenCount--;

            if (!ACTIVE_PROG.SoundOnSwitching_CH2.Equals(TEMP_PROG.SoundOnSwitching_CH2))
                AreCommonAttributesTheSame = false;
            else
                greenCount--;

            if (!ACTIVE_PROG.Steuerungsmethode.Equals(TEMP_PROG.Steuerungsmethode))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH1.Equals(TEMP_PROG.ObereArbeitsbereichSchwelle_AUF_CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH1.Equals(TEMP_PROG.ObereArbeitsbereichSchwelle_ZU_CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH2.Equals(TEMP_PROG.ObereArbeitsbereichSchwelle_AUF_CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH2.Equals(TEMP_PROG.ObereArbeitsbereichSchwelle_ZU_CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.Boost_CH1.Equals(TEMP_PROG.Boost_CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.Boost_CH2.Equals(TEMP_PROG.Boost_CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.Schwelle_2u4CH1.Equals(TEMP_PROG.Schwelle_2u4CH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.Schwelle_2u4CH2.Equals(TEMP_PROG.Schwelle_2u4CH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.CocoSchwelleCH1.Equals(TEMP_PROG.CocoSchwelleCH1))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.CocoSchwelleCH2.Equals(TEMP_PROG.CocoSchwelleCH2))
                AreYellowAttributesTheSame = false;
            else
                yellowCount--;

            if (!ACTIVE_PROG.MyoUmschaltzeit.Equals(TEMP_PROG.MyoUmschaltzeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount--;

            if (!ACTIVE_PROG.LangesAufUmschaltzeit.Equals(TEMP_PROG.LangesAufUmschaltzeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount--;

            if (!ACTIVE_PROG.NeutralPositionszeit.Equals(TEMP_PROG.NeutralPositionszeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount--;

            if (!ACTIVE_PROG.RueckSchaltzeit.Equals(TEMP_PROG.RueckSchaltzeit))
                AreAmberAttributesTheSame = false;
            else
                amberCount--;

            // The matrices are read in place, without cloning, and the loop only reads them. There
            // is no early stop, so each mismatched cell stays counted in blueCount.
            int[,] a = new int[7, 2];
            a = TEMP_PROG.TransitionMatrix;

            int[,] b = new int[7, 2];
            b = ACTIVE_PROG.TransitionMatrix;

            for (int i = 0; i < a.GetLength(0); i++)
                for (int j = 0; j < b.GetLength(1); j++)
                    if (a[i, j] == b[i, j])
                        blueCount--;
                    else
                    {
                        AreGreenAttributesTheSame = false;
                    }

            b_cnt = blueCount;
            a_cnt = amberCount;
            y_cnt = yellowCount;
            g_cnt = greenCount;
            return (AreGreenAttributesTheSame == true ? 8 : 0) + (AreCommonAttributesTheSame == true ? 4 : 0) + (AreYellowAttributesTheSame == true ? 2 : 0) + (AreAmberAttributesTheSame == true ? 1 : 0);
        }
        #endregion

        /// <summary>
        /// Scans prg[0] to prg[maxprogs - 1], skipping inactive entries, and rates each one with
        /// CompareActiveProgramToProgram. The best indices, keys and flags are collected in a
        /// ProgramsGroup handed back through fndInPrg. prg must hold at least maxprogs entries.
        /// Strict comparisons mean the earliest program wins ties, except for the favorite rule on
        /// yellow below.
        /// </summary>
        public void FuzzyCompareProgram2ActiveProgram(int maxprogs, Boolean isfavorite, out ProgramsGroup fndInPrg, OBProgram[] prg)
        {
            int result, tmp;
            // These hold the running best values across the scan. The ap_ variables receive the
            // counts of the program currently being rated.
            Byte greenBestMatch = 0, yellowBestMatch = 0, amberBestMatch = 0, blueBestMatch = 0, overallBestMatch = 0;
            Byte ap_greenBestMatch = 0, ap_yellowBestMatch = 0, ap_amberBestMatch = 0, ap_blueBestMatch = 0;
            ProgramsGroup localPG = new ProgramsGroup();

            for (tmp = 0; tmp < maxprogs; tmp++)
            {
                if (prg[tmp].IsActive)
                {
                    if (tmp == 32)
                        result = CompareActiveProgramToProgram(prg, tmp, isfavorite, ref ap_blueBestMatch, ref ap_amberBestMatch, ref ap_yellowBestMatch, ref ap_greenBestMatch);
                    else
                        result = CompareActiveProgramToProgram(prg, tmp, isfavorite, ref ap_blueBestMatch, ref ap_amberBestMatch, ref ap_yellowBestMatch, ref ap_greenBestMatch);

                    // Outside favorite mode, the blue best match is the program with the most
                    // matching matrix cells, and BLUE records whether that program matched the
                    // matrix completely.
                    if (isfavorite == false && blueBestMatch < ap_blueBestMatch)
                    {
                        blueBestMatch = ap_blueBestMatch;
                        localPG.blue_bestmatch = tmp;
                        localPG.blue_max = blueBestMatch;

                        if ((result & 0x08) > 0) localPG.BLUE = true;
                        else localPG.BLUE = false;
                    }
                    // A higher yellow count wins. In favorite mode, a later program with an equal
                    // yellow count also wins when its matrix matched fully. The winner's GREEN,
                    // AMBER and YELLOW flags and its key replace the stored ones.
                    if (yellowBestMatch < ap_yellowBestMatch || (isfavorite == true && yellowBestMatch <= ap_yellowBestMatch && (result & 0x08) > 0))
                    {
                        yellowBestMatch = ap_yellowBestMatch;
                        localPG.yellow_bestmatch = tmp;

                        if ((result & 0x04) == 4)
                            localPG.GREEN = true;
                        else
                            localPG.GREEN = false;

                        if ((result & 0x01) == 1)
                            localPG.AMBER = true;
                        else
                            localPG.AMBER = false;

                        if ((result & 0x02) == 2)
                            localPG.YELLOW = true;
                        else
                            localPG.YELLOW = false;

                        localPG.Key = prg[tmp].KeyName;

                        // In favorite mode, the blue best match only follows programs whose yellow
                        // group matched fully. Such a winner becomes the blue best match when its
                        // matrix count beats the stored one, and if its matrix still differs
                        // somewhere, BLUE and YELLOW are both cleared.
                        if (isfavorite)
                        {
                            if (localPG.YELLOW)
                            {
                                if (blueBestMatch < ap_blueBestMatch)
                                {
                                    blueBestMatch = ap_blueBestMatch;
                                    localPG.blue_bestmatch = tmp;
                                    localPG.blue_max = blueBestMatch;

                                    if ((result & 0x08) != 0)
                                        localPG.BLUE = true;
                                    else
                                    {
                                        localPG.BLUE = false;
                                        localPG.YELLOW = false;
                                    }
                                }
                            }
                            else
                            {
                                // A yellow winner without a full yellow match clears BLUE and
                                // resets blueBestMatch to 0, so the next fully matching yellow
                                // winner can claim the blue slot regardless of earlier counts.
                                localPG.BLUE = false;
                                blueBestMatch = 0;
                            }
                        }
                    }

                    if (greenBestMatch < ap_greenBestMatch)
                    {
                        greenBestMatch = ap_greenBestMatch;
                    }

                    if (amberBestMatch < ap_amberBestMatch)
                    {
                        amberBestMatch = ap_amberBestMatch;
                    }

                    // Favorite mode sums the common, amber and yellow counts and accepts a new
                    // overall best only while the stored BLUE and YELLOW flags are set. Those
                    // flags belong to the current yellow best match, which may be this program or
                    // an earlier one.
                    if (isfavorite)
                    {
                        if (overallBestMatch < ap_greenBestMatch + ap_amberBestMatch + ap_yellowBestMatch
                            && localPG.BLUE == true && localPG.YELLOW == true)
                        {
                            overallBestMatch = (Byte)(ap_greenBestMatch + ap_amberBestMatch + ap_yellowBestMatch);
                            localPG.overall_bestmatch = tmp;
                            localPG.Overall_Key = prg[tmp].KeyName;
                        }
                    }
                    else
                        if (overallBestMatch < ap_greenBestMatch + ap_blueBestMatch + ap_amberBestMatch + ap_yellowBestMatch)
                        {
                            // Outside favorite mode, the overall score adds all four counts, for
                            // example 3 common + 12 matrix + 2 amber + 9 yellow = 26. The first
                            // program with the highest sum wins.
                            overallBestMatch = (Byte)(ap_greenBestMatch + ap_blueBestMatch + ap_amberBestMatch + ap_yellowBestMatch);
                            localPG.overall_bestmatch = tmp;
                            localPG.Overall_Key = prg[tmp].KeyName;
                        }

                }
            }
            // The result is assigned only after the scan, then logged at debug level. The YGAB
            // string lists the YELLOW, GREEN, AMBER and BLUE flags in that order, so 1011 means
            // every group matched except the common group.
            fndInPrg = localPG;
            m_oLog.LogWithTime("Results from Fuzzy compare 2 active program: Overall bestmatch=" + fndInPrg.overall_bestmatch + " Overall key=" + fndInPrg.Overall_Key
                                                 + " Y=" + fndInPrg.yellow_bestmatch + " B=" + fndInPrg.blue_bestmatch
                                                 + " YGAB=" + (fndInPrg.YELLOW ? "1" : "0") + (fndInPrg.GREEN ? "1" : "0") + (fndInPrg.AMBER ? "1" : "0") + (fndInPrg.BLUE ? "1" : "0"), eLogLevel.Debug);
        }

        /// <summary>
        /// Programs is shared, so its value set type is set just before the read, because other
        /// library methods here overwrite it. The key is passed through unchanged.
        /// </summary>
        public object GetProgramFromLibrary(string prg)
        {
            Programs.LibraryValueSetType = "OBFavoriteProgramGARMENIXType";
            String valKey = prg;
            return Programs.GetValue(valKey);
        }

        /// <summary>
        /// Follows the same pattern for the global settings type, with the fixed key OBSettings.
        /// </summary>
        public object GetGlobalSettingsFromLibrary()
        {
            Programs.LibraryValueSetType = "OBGlobalSettingsGARMENIXType";
            String valKey = "OBSettings";
            return Programs.GetValue(valKey);
        }

        /// <summary>
        /// Registers the shared Programs object under the name FAVORITE_PROG_ plus the number, so 3
        /// gives FAVORITE_PROG_3, and creates the list on first use. Each call appends again, so
        /// repeated calls add further entries. The method always returns true.
        /// </summary>
        public bool AddNewProgramsToLibrary(int prgnum)
        {
            if (this.returnedLibraryValueSetsForType == null)
                this.returnedLibraryValueSetsForType = new List<ILibraryValueSet>();

            string libValueSetType = "FAVORITE_PROG_" + prgnum.ToString();

            Programs.LibraryValueSetType = "OBFavoriteProgramGARMENIXType";
            Programs.LibraryValueSetName = libValueSetType;
            this.returnedLibraryValueSetsForType.Add(Programs);
            int n = returnedLibraryValueSetsForType.Count;
            return true;
        }

        /// <summary>
        /// Does the same as AddNewProgramsToLibrary, but for the global settings type under the
        /// fixed name GLOBAL_SETTINGS. It also always returns true.
        /// </summary>
        public bool AddGlobalSettingsToLibrary()
        {
            if (this.returnedLibraryValueSetsForType == null)
                this.returnedLibraryValueSetsForType = new List<ILibraryValueSet>();

            string libValueSetType = "GLOBAL_SETTINGS";

            Programs.LibraryValueSetType = "OBGlobalSettingsGARMENIXType";
            Programs.LibraryValueSetName = libValueSetType;
            this.returnedLibraryValueSetsForType.Add(Programs);
            int n = returnedLibraryValueSetsForType.Count;
            return true;
        }

        /// <summary>
        /// Raises the save event with Programs as the only set to process. Success depends on what
        /// a handler writes into ProcessedSuccessfully, and a failure shows a message box before
        /// returning false.
        /// </summary>
        public bool SaveProgramsToLibrary()
        {
            LibraryValueSetQueryEventArgs e = new LibraryValueSetQueryEventArgs();
            e.LibraryValueSetsToProcess.Add(GARMENIXEdBASE.Programs);

            OnLibraryValueSetSaveRequired(e);

            if (!e.ProcessedSuccessfully) MessageBox.Show("Could not save Library Values");

            return e.ProcessedSuccessfully;
        }

        /// <summary>
        /// Points Programs at the favorite-program type under the name OBPrograms, copies that type
        /// and name into a fresh definition, and raises the query event.
        /// returnedLibraryValueSetsForType is replaced by the returned sets only on success; on
        /// failure the previous list stays.
        /// </summary>
        public bool OBLibraryValueQueryType()
        {
            GARMENIXEdBASE.Programs.LibraryValueSetType = "OBFavoriteProgramGARMENIXType";
            GARMENIXEdBASE.Programs.LibraryValueSetName = "OBPrograms";

            LibraryValueSetQueryEventArgs e = new LibraryValueSetQueryEventArgs();
            e.LibraryValueSetDefinition = new LibraryValueSet();
            e.LibraryValueSetDefinition.LibraryValueSetType = GARMENIXEdBASE.Programs.LibraryValueSetType;
            e.LibraryValueSetDefinition.LibraryValueSetName = GARMENIXEdBASE.Programs.LibraryValueSetName;
            OnLibraryValueSetQueryOfType(e);

            if (e.ProcessedSuccessfully)
                returnedLibraryValueSetsForType = e.LibraryValueSetsReturned;

            return e.ProcessedSuccessfully;
        }

        /// <summary>
        /// Runs the same query flow for a caller-chosen type under the name GLOBAL_SETTINGS. It
        /// also replaces returnedLibraryValueSetsForType, so this query and the favorite query
        /// overwrite each other's results.
        /// </summary>
        public bool OBLibraryGlobalValueQueryType(string LibValSetType)
        {
            GARMENIXEdBASE.Programs.LibraryValueSetType = LibValSetType;
            GARMENIXEdBASE.Programs.LibraryValueSetName = "GLOBAL_SETTINGS";

            LibraryValueSetQueryEventArgs e = new LibraryValueSetQueryEventArgs();
            e.LibraryValueSetDefinition = new LibraryValueSet();
            e.LibraryValueSetDefinition.LibraryValueSetType = GARMENIXEdBASE.Programs.LibraryValueSetType;
            e.LibraryValueSetDefinition.LibraryValueSetName = GARMENIXEdBASE.Programs.LibraryValueSetName;
            OnLibraryValueSetQueryOfType(e);

            if (e.ProcessedSuccessfully)
                returnedLibraryValueSetsForType = e.LibraryValueSetsReturned;

            return e.ProcessedSuccessfully;
        }
    }
}
