/*
 * Turns a native title block mapping into a managed object holding a read-only list of Block
 * objects, a sorted name-to-value attribute dictionary, four strings and two flags. Build reads
 * the native data through BuildBlocks and BuildAttributes, then hands everything to the private
 * constructor, after which only managed copies are held. Equality compares the blocks and
 * attributes element by element and the remaining fields directly.
 */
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
            // Null or a different runtime type is unequal; otherwise op_Equality decides.
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            else
                return op_Equality((TitleBlocks)obj);
        }

        public override int GetHashCode()
        {
            // XOR of the four strings and the two collections' own hash codes; the parentheses
            // only group, and since XOR is associative they do not change the result. CopyAll and
            // KeepPen are left out.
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
            // Negation of op_Equality, so comparedTo must not be null.
            return !this.op_Equality(comparedTo);
        }

        /// <summary>
        /// Instantiates a TitleBlocks object from a CTitleBlockMapping pointer.
        /// </summary>
        /// <param name="mapping">pointer to a CTitleBlockMapping class</param>
        /// <returns>A TitleBlocks object</returns>
        static public unsafe TitleBlocks Build(CSettingsFile.CTitleBlockMapping* mapping)
        {
            // The blocks and attributes are converted before the constructor runs, so a failure in
            // either, such as a duplicate attribute name, throws before any TitleBlocks exists.
            ReadOnlyCollection<Block> blocks = BuildBlocks(mapping->blocks);
            SortedDictionary<String, String> attributes = BuildAttributes(mapping->attributes);

            // Field mapping: incomingaddress becomes LocationPath, incomingnumber IssueFormat,
            // incomingcategory Category and incominglayer Layer; any nonzero copyall or keeppen,
            // for example 2, reads as true.
            return new TitleBlocks(blocks,
                                   attributes,
                                   new string(mapping->incomingaddress),
                                   new string(mapping->incomingnumber),
                                   new string(mapping->incomingcategory),
                                   new string(mapping->incominglayer),
                                   mapping->copyall != 0,
                                   mapping->keeppen != 0); 
        }

        /// <summary>
        /// Builds a readonly collection of title block objects where a title block object is composed of a 
        /// block, a userint block, and a userdef block.
        /// </summary>
        /// <param name="blocksList">CTitleBlockMapping::CBlocks item</param>
        /// <returns>A readonly collection of Block objects</returns>
        private static unsafe ReadOnlyCollection<Block> BuildBlocks(std.vector* blocksList)
        {
            // The distance from start to end divided by the record size gives the element count; a
            // span of 3 × sizeof(CBlocks) gives a capacity of 3.
            List<Block> blocks = new List<Block>((int)(blocksList->end - blocksList->start) / sizeof(CSettingsFile.CTitleBlockMapping.CBlocks));
                        
            uint i = 0;
           
            // The do-while body would run once even with no elements, so an empty vector is tested
            // first and yields an empty collection.
            if ( 0 != (uint)(blocksList->end - blocksList->start) / sizeof(CSettingsFile.CTitleBlockMapping.CBlocks))
            {
                // Walks the vector's contiguous storage as an array of CBlocks records.
                CSettingsFile.CTitleBlockMapping.CBlocks* vec_iter = (CSettingsFile.CTitleBlockMapping.CBlocks*)blocksList->start;

                do
                {
                    // Block.Build copies the strings, so the result does not depend on the native
                    // vector afterwards.
                    blocks.Add(Block.Build(vec_iter));

                    // The pointer increment advances by sizeof(CBlocks), in step with i, until i
                    // reaches the element count.
                    ++vec_iter;
                    ++i;
                }
                while (i != ((uint)(blocksList->end - blocksList->start) / sizeof(CSettingsFile.CTitleBlockMapping.CBlocks)));
            }
            // Wraps the private list, so callers cannot add or remove blocks.
            return new ReadOnlyCollection<Block>(blocks);
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in DisposeUnmanaged, which only clears the native pointer; the
            // managed data stays readable.
            if (disposing)
                this.DisposeManaged();
            else
                this.DisposeUnmanaged();
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Tells the runtime not to finalize this object after disposal.
            GC.SuppressFinalize(this);
        }
        
        private void DisposeManaged()
        {
            this.DisposeUnmanaged();
        }

        private TitleBlocks(ReadOnlyCollection<Block> availableBlocks, SortedDictionary<String, String> availableAttributes,
                            string locationPath, string issueFormat, string category, string layer, bool copyAll, bool keepPen)
        {
            // References are stored as given; the attribute dictionary is not copied.
            m_availableBlocks = availableBlocks;
            m_availableAttributes = availableAttributes;
            m_locationPath = locationPath;
            m_issueFormat = issueFormat;
            m_category = category;
            m_layer = layer;
            m_copyAll = copyAll;
            m_keepPen = keepPen;
        }

        /// <summary>
        /// The title blocks of the mapping.
        /// </summary>
        public ReadOnlyCollection<Block> AvailableBlocks
        {
            get { return m_availableBlocks; }
        }

        /// <summary>
        /// The attribute mappings, by attribute name.
        /// </summary>
        public SortedDictionary<String, String> AvailableAttributes
        {
            // Returns the mutable dictionary itself, so changes made by a caller show up in this
            // object and in its equality.
            get { return m_availableAttributes; }
        }

        /// <summary>
        /// The incoming address.
        /// </summary>
        public string LocationPath
        {
            get { return m_locationPath; }
        }

        /// <summary>
        /// The incoming number.
        /// </summary>
        public string IssueFormat
        {
            get { return m_issueFormat; }
        }

        /// <summary>
        /// The incoming category.
        /// </summary>
        public string Category
        {
            get { return m_category; }
        }

        /// <summary>
        /// The incoming layer.
        /// </summary>
        public string Layer
        {
            get { return m_layer; }
        }

        /// <summary>
        /// Whether everything is copied.
        /// </summary>
        public bool CopyAll
        {
            get { return m_copyAll; }
        }

        /// <summary>
        /// Whether the pen is kept.
        /// </summary>
        public bool KeepPen
        {
            get { return m_keepPen; }
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Equality(TitleBlocks comparedTo)
        {
            // Blocks are compared in order through Block.Equals, and attributes pair by pair in
            // sorted key order; the strings use ordinal ==.
            return this.AvailableBlocks.SequenceEqual(comparedTo.AvailableBlocks) &&
                   this.AvailableAttributes.SequenceEqual(comparedTo.AvailableAttributes) &&
                   this.LocationPath == comparedTo.LocationPath &&
                   this.IssueFormat == comparedTo.IssueFormat &&
                   this.Category == comparedTo.Category &&
                   this.Layer == comparedTo.Layer &&
                   this.CopyAll == comparedTo.CopyAll &&
                   this.KeepPen == comparedTo.KeepPen;
        }

        /// <summary>
        /// Builds the attribute mappings from a native array of name/value string pairs.
        /// </summary>
        /// <param name="attributesList">CTitleBlockMapping attributes</param>
        /// <returns>The attribute values by attribute name</returns>
        private static unsafe SortedDictionary<String, String> BuildAttributes(std.vector* attributesList)
        {
            // Uses the default string comparer, which is culture-sensitive, unlike the ordinal
            // section names in Sections.
            SortedDictionary<String, String> attributes = new SortedDictionary<String, String>();
            // The native storage is read as consecutive name and value pointers, two per entry:
            // four pointers give two attributes.
            for (char** pair = (char**)attributesList->start; pair < (char**)attributesList->end; pair += 2)
            {
                // Each pointer is copied up to its terminating null character; a repeated name
                // makes Add throw ArgumentException.
                attributes.Add(new string(pair[0]), new string(pair[1]));
            }
            return attributes;
        }

        private unsafe void DisposeUnmanaged()
        {
            m_pWrap = null;
        }

        private ReadOnlyCollection<Block> m_availableBlocks;
        private SortedDictionary<String, String> m_availableAttributes;
        private string m_locationPath;
        private string m_issueFormat;
        private string m_category;
        private string m_layer;
        private bool m_copyAll;
        private bool m_keepPen;
        /// <summary>
        /// Native mapping pointer cleared by DisposeUnmanaged.
        /// </summary>
        private unsafe CSettingsFile.CTitleBlockMapping* m_pWrap;
    }
};
