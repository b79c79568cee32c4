using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    /// Instance of TitleBlocks that represents the AUTOCADTITLEBLOCKS and TMBORDERMAPPING section of the settings files.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
    public sealed partial class TitleBlocks : IDisposable
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(Object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            else
                return op_Equality((TitleBlocks)obj);
        }

        public override int GetHashCode()
        {
            return this.IssueFormat.GetHashCode() ^ 
                   this.LocationPath.GetHashCode() ^ 
                   (this.Category.GetHashCode() ^ 
                    this.Layer.GetHashCode() ^
                   (this.AvailableBlocks.GetHashCode() ^
                    this.AvailableAttributes.GetHashCode()));
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Inequality(TitleBlocks comparedTo)
        {
            return !this.op_Equality(comparedTo);
        }

        /// <summary>
        /// Instantiates a TitleBlocks object from a CTitleBlockMapping pointer.
        /// </summary>
        /// <param name="mapping">pointer to a CTitleBlockMapping class</param>
        /// <returns>A TitleBlocks object</returns>
        static public unsafe TitleBlocks Build(CSettingsFile.CTitleBlockMapping* mapping)
        {
            ReadOnlyCollection<Block> blocks = BuildBlocks(mapping->blocks);
            SortedDictionary<String, String> attributes = BuildAttributes(mapping->attributes);

            return new TitleBlocks(blocks,
                                   attributes,
                                   new string(Module1.rhstring(mapping->incomingaddress)),
                                   new string(Module1.rhstring(mapping->incomingnumber)),
                                   new string(Module1.rhstring(mapping->incomingcategory)),
                                   new string(Module1.rhstring(mapping->incominglayer)),
                                   mapping->copyall != 0,
                                   mapping->keeppen != 0); 
        }

        /// <summary>
        /// Builds a readonly collection of title block objects where a title block object is composed of a 
        /// block, a userint block, and a userdef block.
        /// </summary>
        /// <param name="blocksList">CTitleBlockMapping::CBlocks item</param>
        /// <returns>A readonly collection of Block objects</returns>
        private static unsafe ReadOnlyCollection<Block> BuildBlocks(std.at* blocksList)
        {
            List<Block> l = new List<Block>((int)(blocksList->end - blocksList->start) / sizeof(CSettingsFile.CTitleBlockMapping.CBlocks));
                        
            uint i = 0;
           
            if ( 0 != (uint)(blocksList->end - blocksList->start) / sizeof(CSettingsFile.CTitleBlockMapping.CBlocks))
            {
                CSettingsFile.CTitleBlockMapping.CBlocks* vec_iter = (CSettingsFile.CTitleBlockMapping.CBlocks*)blocksList->start;

                do
                {
                    l.Add(Block.Build(vec_iter));

                    ++vec_iter;
                    ++i;
                }
                while (i != ((uint)(blocksList->end - blocksList->start) / sizeof(CSettingsFile.CTitleBlockMapping.CBlocks)));
            }
            return new ReadOnlyCollection<Block>(l);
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

        private unsafe CSettingsFile.CTitleBlockMapping* m_pWrap;
    }
};
