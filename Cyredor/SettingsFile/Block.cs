/*
 * Holds one title block's seven strings, copied out of a native CBlocks record by Build, which
 * passes only those copies to the constructor. Equality compares all seven strings, while the hash
 * mixes six of them. Dispose, called directly or through Dispose(bool), always ends in
 * DisposeUnmanaged, which only clears the native pointer field.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;
using Cyredor;

namespace Cyredor.SettingsFile
{
    /// <summary>
    /// A title block is represented by a db block, and a userdefined length int block.  
    /// Each file can have multiple title blocks.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
    public sealed partial class Block : IDisposable
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(Object obj)
        {
            // Null or an object of any other runtime type is unequal without throwing; a Block of
            // the same type defers to op_Equality.
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            else
                return op_Equality((Block)obj);
        }

        public override int GetHashCode()
        {
            // XOR of six string hash codes; InputSource is left out, so blocks that differ only in
            // input source hash alike yet compare unequal. The inner parentheses do not change the
            // result because XOR is associative.
            return this.Description.GetHashCode() ^ 
                   this.BlockName.GetHashCode() ^ (
                   this.ReferenceFrame.GetHashCode() ^
                   this.MockBorder.GetHashCode() ^
                   this.RevisionBlock.GetHashCode()) ^
                   this.PaperSize.GetHashCode();
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Inequality(Block comparedTo)
        {
            // Negation of op_Equality, so it follows the same rules, including that comparedTo
            // must not be null.
            return !this.op_Equality(comparedTo);
        }

        /// <summary>
        /// Instantiates an Cyredor::SettingsFile::Block from the given Cyredor::CSettingsFile::CTitleBlockMapping::CBlocks.
        /// </summary>
        /// <param name="blocks">pointer to an Cyredor::CSettingsFile::CTitleBlockMapping::CBlocks</param>
        /// <returns>an Cyredor::SettingsFile::Block</returns>
        static public unsafe Block Build(CSettingsFile.CTitleBlockMapping.CBlocks* blocks)
        {            
            // Each native field is read up to its terminating null character and copied into a new
            // managed string. The argument order matches the constructor's parameters, so the
            // record only has to stay valid for the duration of this call.
            return new Block(new string(blocks->blockname),
                             new string(blocks->description),
                             new string(blocks->papersize),
                             new string(blocks->referenceframe),
                             new string(blocks->mockborder),
                             new string(blocks->revisionblock),
                             new string(blocks->inputsource));
        }        

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in DisposeUnmanaged; the true branch simply goes through
            // DisposeManaged first.
            if (disposing)
                this.DisposeManaged();
            else
                this.DisposeUnmanaged();
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Tells the runtime not to run a finalizer for this object once it has been disposed.
            GC.SuppressFinalize(this);
        }
        
        private void DisposeManaged()
        {
            this.DisposeUnmanaged();
        }

        /// <summary>
        /// Private, so outside code obtains a Block through Build; the values are stored as given,
        /// without copying or null checks.
        /// </summary>
        private Block(string blockName, string description, string paperSize, string referenceFrame,
                      string mockBorder, string revisionBlock, string inputSource)
        {
            m_blockName = blockName;
            m_description = description;
            m_paperSize = paperSize;
            m_referenceFrame = referenceFrame;
            m_mockBorder = mockBorder;
            m_revisionBlock = revisionBlock;
            m_inputSource = inputSource;
        }

        /// <summary>
        /// The name of the title block.
        /// </summary>
        public string BlockName
        {
            get { return m_blockName; }
        }

        /// <summary>
        /// The description of the title block.
        /// </summary>
        public string Description
        {
            get { return m_description; }
        }

        /// <summary>
        /// The paper size of the title block.
        /// </summary>
        public string PaperSize
        {
            get { return m_paperSize; }
        }

        /// <summary>
        /// The reference frame of the title block.
        /// </summary>
        public string ReferenceFrame
        {
            get { return m_referenceFrame; }
        }

        /// <summary>
        /// The mock border of the title block.
        /// </summary>
        public string MockBorder
        {
            get { return m_mockBorder; }
        }

        /// <summary>
        /// The revision block of the title block.
        /// </summary>
        public string RevisionBlock
        {
            get { return m_revisionBlock; }
        }

        /// <summary>
        /// The input source of the title block.
        /// </summary>
        public string InputSource
        {
            get { return m_inputSource; }
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Equality(Block comparedTo)
        {
            // String == compares ordinally and case-sensitively, so "A4" and "a4" differ;
            // evaluation stops at the first field that differs.
            return this.BlockName == comparedTo.BlockName &&
                   this.Description == comparedTo.Description &&
                   this.PaperSize == comparedTo.PaperSize &&
                   this.ReferenceFrame == comparedTo.ReferenceFrame &&
                   this.MockBorder == comparedTo.MockBorder &&
                   this.RevisionBlock == comparedTo.RevisionBlock &&
                   this.InputSource == comparedTo.InputSource;
        }

        private unsafe void DisposeUnmanaged()
        {
            // Clears the native pointer only; the strings stay readable after Dispose.
            m_pWrap = null;
        }

        private string m_blockName;
        private string m_description;
        private string m_paperSize;
        private string m_referenceFrame;
        private string m_mockBorder;
        private string m_revisionBlock;
        private string m_inputSource;
        /// <summary>
        /// Pointer to a native CBlocks record; DisposeUnmanaged sets it to null.
        /// </summary>
        private unsafe CSettingsFile.CTitleBlockMapping.CBlocks* m_pWrap;
    }
};
