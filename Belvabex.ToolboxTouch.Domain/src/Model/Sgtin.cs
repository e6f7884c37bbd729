/*
 * Decodes a 96-bit SGTIN tag, given as 24 hex digits, into its header, filter, partition, company
 * code, item code and serial number. Callers first get the shared object from getInstance and then
 * call ParseSgtin. ParseSgtin writes every field onto that static instance rather than onto the
 * object it was called on. Partition is decoded before the two codes because setting it recomputes
 * their bit widths.
 */
using System;
using System.Linq;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Sgtin
    {
        public int Header { get; set; }
        public int Filter { get; set; }
        int _partition;
        public long CompanyCode { get; set; }
        public int ItemCode { get; set; }
        public long SerialNumber { get; set; }
        public bool IsValid { get; set; }
        public int CompanyCodeLength { get; set; }
        public int ItemCodeLength { get; set; }

        /// <summary>
        /// Shared by all callers, and each parse overwrites it, so a result returned earlier also
        /// changes.
        /// </summary>
        public static Sgtin sgtinInstance;

        public int Partition
        {
            get { return _partition; }
            set
            {
                _partition = value;
                CalculateCompanyCodeandItemCodeLength(_partition);
            }
        }

        /// <summary>
        /// Creates the shared instance on the first call, and ParseSgtin needs that instance to
        /// exist.
        /// </summary>
        public static Sgtin getInstance()
        {
            if (sgtinInstance == null)
            {
                sgtinInstance = new Sgtin();
            }
            return sgtinInstance;
        }

        public Sgtin ParseSgtin(string inp_sgtin)
        {
            if (inp_sgtin.Length == 24)
            {
                try
                {
                    // Turns each hex digit into four bits, so 24 digits give a 96-character bit
                    // string; for example "30" becomes 00110000, a header of 48. A non-hex digit
                    // throws here and is caught below, which marks the result invalid.
                    var value = String.Join(String.Empty,
                            inp_sgtin.ToCharArray().Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0')));

                    sgtinInstance.Header = Convert.ToInt32(value.Substring(0, 8), 2);
                    sgtinInstance.Filter = Convert.ToInt32(value.Substring(8, 3), 2);
                    sgtinInstance.Partition = Convert.ToInt32(value.Substring(11, 3), 2);
                    sgtinInstance.CompanyCode = Convert.ToInt64(value.Substring(14, sgtinInstance.CompanyCodeLength), 2);
                    sgtinInstance.ItemCode = Convert.ToInt32(value.Substring(14 + sgtinInstance.CompanyCodeLength, sgtinInstance.ItemCodeLength), 2);

                    // For partitions 0 to 6 the company and item widths sum to 44, so the 38
                    // serial bits begin at bit 58 and run to bit 96.
                    sgtinInstance.SerialNumber = Convert.ToInt64(value.Substring(58, 38), 2);
                    sgtinInstance.IsValid = true;
                    return sgtinInstance;
                }
                catch (Exception) { sgtinInstance.IsValid = false; }
            }
            // When the input is not 24 characters long, or parsing failed, this only clears
            // IsValid, and the field values from the earlier parse stay in place.
            sgtinInstance.IsValid = false;
            return sgtinInstance;
        }

        /// <summary>
        /// Uses the SGTIN-96 partition table; for example, partition 5 gives a 24-bit company code
        /// and a 20-bit item code. A partition of 7 matches no case and keeps the previous widths.
        /// </summary>
        private void CalculateCompanyCodeandItemCodeLength(int partition)
        {
            switch (partition)
            {
                case 0:
                    CompanyCodeLength = 40;
                    ItemCodeLength = 4;
                    break;
                case 1:
                    CompanyCodeLength = 37;
                    ItemCodeLength = 7;
                    break;
                case 2:
                    CompanyCodeLength = 34;
                    ItemCodeLength = 10;
                    break;
                case 3:
                    CompanyCodeLength = 30;
                    ItemCodeLength = 14;
                    break;
                case 4:
                    CompanyCodeLength = 27;
                    ItemCodeLength = 17;
                    break;
                case 5:
                    CompanyCodeLength = 24;
                    ItemCodeLength = 20;
                    break;
                case 6:
                    CompanyCodeLength = 20;
                    ItemCodeLength = 24;
                    break;
            }
        }
    }
}
