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
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            else
                return op_Equality((Block)obj);
        }

        public override int GetHashCode()
        {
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
            return !this.op_Equality(comparedTo);
        }

        /// <summary>
        /// Instantiates an Cyredor::SettingsFile::Block from the given Cyredor::CSettingsFile::CTitleBlockMapping::CBlocks.
        /// </summary>
        /// <param name="blocks">pointer to an Cyredor::CSettingsFile::CTitleBlockMapping::CBlocks</param>
        /// <returns>an Cyredor::SettingsFile::Block</returns>
        static public unsafe Block Build(CSettingsFile.CTitleBlockMapping.CBlocks* blocks)
        {            
            return new Block(new string(Module1.rhstring(blocks->blockname)),
                             new string(Module1.rhstring(blocks->description)),
                             new string(Module1.rhstring(blocks->papersize)),
                             new string(Module1.rhstring(blocks->referenceframe)),
                             new string(Module1.rhstring(blocks->mockborder)),
                             new string(Module1.rhstring(blocks->revisionblock)),
                             new string(Module1.rhstring(blocks->inputsource)));
        }        

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                this.DisposeManaged();
            else
                this.DisposeUnmanaged();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        private void DisposeManaged()
        {
            this.DisposeUnmanaged();
        }

        private unsafe CSettingsFile.CTitleBlockMapping.CBlocks* m_pWrap;
    }
};
