/*
 * Computes CRC-32 checksums as a HashAlgorithm, using a 256-entry lookup table built from a
 * polynomial and cached per polynomial in a synchronized Hashtable shared by all instances.
 * HashCore folds each byte into a running register through that table, and HashFinal inverts the
 * register and returns its four bytes most significant first. The namespace also declares event
 * handler delegates pairing a sender with control-specific arguments.
 */
using System.Collections;
using System.Web;
using System.Web.UI;

namespace SyleTo.WebControls
{
    internal class CRC32 : System.Security.Cryptography.HashAlgorithm
    {
        /// <summary>
        /// Keyed by polynomial, so a table is normally built once and then reused by later
        /// instances.
        /// </summary>
        protected static System.Collections.Hashtable cachedcTbs;
        protected int[] cTb;
        private long tCRC;

        #region Static Constructor
        static CRC32()
        {
            cachedcTbs = Hashtable.Synchronized(new Hashtable());
        }
        #endregion
        #region Constructors
        public CRC32() : this(79764919)
        {
        }

        /// <summary>
        /// The cached table is reused when present; otherwise it is built and stored under this
        /// polynomial before the register is initialized.
        /// </summary>
        public CRC32(int aPolynomial)
        {
            this.HashSizeValue = 32;
            this.cTb = (int[])cachedcTbs[aPolynomial];
            if (this.cTb == null)
            {
                this.cTb = CreatecTb(aPolynomial);
                cachedcTbs[aPolynomial] = this.cTb;
            } // if
            this.Initialize();
        }
        #endregion
        #region Private Static Methods
        /// <summary>
        /// Moves the lowest bit of val into tmp 32 times, reversing the bit order; for example 1
        /// becomes a value with only the top bit set.
        /// </summary>
        private static int Rev(int val)
        {
            int tmp = 0;
            for (int i = 0; i < 32; i++)
            {
                tmp = (tmp << 1) + (val & 1);
                val >>= 1;
            } // for
            return tmp;
        }
        #endregion
        #region Protected Static Methods
        /// <summary>
        /// For each byte value, eight steps shift right and XOR in the reversed polynomial whenever
        /// the bit being dropped is 1, so entry 0 always stays 0.
        /// </summary>
        protected static int[] CreatecTb(int Pol)
        {
            int i, j;
            int[] cTb = new int[256];
            Pol = Rev(Pol);
            for (i = 0; i < 256; i++)
            {
                int value = i;
                for (j = 8; j > 0; j--)
                {
                    if ((value & 1) == 1)
                        value = (int)((value >> 1) ^ Pol);
                    else
                        value >>= 1;
                } // for
                cTb[i] = value;
            } // for
            return cTb;
        }
        #endregion

        #region Public Methods
        // Initialize the Hash
        public override void Initialize()
        {
            this.tCRC = 0xFFFFFFFF;   // initial contents of LFBSR
            State = 0;
        }
        #endregion
        #region Protected Methods
        // Perform the HASH
        protected override void HashCore(byte[] buffer, int offset, int count)
        {
            // With count 0 the loop is skipped and the register keeps its value.
            for (int i = offset; i < (offset + count); i++)
            {
                //  0xFF = 11111111
                long tmp1 = this.tCRC & 0xFF;
                long tmp2 = buffer[i];
                // Low register byte XOR input byte always yields a table index from 0 to 255.
                long tmp = tmp1 ^ tmp2;
                this.tCRC >>= 8;
                this.tCRC ^= this.cTb[tmp];
            } // for
            State = 1;
        }

        // Finalize the Hash
        protected override byte[] HashFinal()
        {
            byte[] hash = new byte[4];
            // The final XOR with all ones undoes the all-ones start; bytes are then taken from bit
            // 24 downward.
            long tmp = this.tCRC ^ 0xFFFFFFFF;
            hash[0] = (byte)((tmp >> 24) & 0xFF);
            hash[1] = (byte)((tmp >> 16) & 0xFF);
            hash[2] = (byte)((tmp >> 8) & 0xFF);
            hash[3] = (byte)(tmp & 0xFF);
            // tCRC is left as is here; only Initialize resets it.
            State = 0;
            return hash;
        }
        #endregion
    }

    public delegate void ComboBoxEventHandler(object sender, ComboBoxEventArgs e);
    public delegate void DataGridEventHandler(object sender, DataGridEventArgs e);
    public delegate void IncludeEventHandler(object sender, IncludeEventArgs e);
    public delegate void MenuEventHandler(object sender, MenuEventArgs e);
    public delegate void RatingEventHandler(object sender, RatingEventArgs e);
    public delegate void TreeViewEventHandler(object sender, TreeViewEventArgs e);
}
