/*
 * Decides whether a Patient item belongs to a smart group by checking its Device children. A
 * device matches when its DeviceType value is in DeviceTypes, or when any ContentDefinition under
 * one of its Jobs lists one of the Indications among its "//"-separated DeviceTypeParameters.
 * Either list may be null to skip that test, and the first match ends the search with true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Data
{
    public class IndicationSmartGroupContentChecker
        : ISmartGroupContentChecker
    {
        /// <summary>
        /// Both sequences are kept as given and enumerated on every check.
        /// </summary>
        public IndicationSmartGroupContentChecker( IEnumerable<string> indications, IEnumerable<string> deviceTypes )
        {
            this.Indications = indications;
            this.DeviceTypes = deviceTypes;
        }

        public IEnumerable<string> Indications { get; set; }
        public IEnumerable<string> DeviceTypes { get; set; }


        public bool CheckItemBelongsToSmartGroup( IInformationItem item )
        {
            // Stays false for a null item, a non-Patient item, or a patient with no matching
            // device.
            bool bRVal = false;

            if ( item != null 
                && item.ItemType.Name == "Patient" )
            {
                var vDeviceItems = item.FindMatchingItems( null, "Device", false );
                foreach( var vDeviceItem in vDeviceItems )
                {
                    if ( DeviceTypes != null )
                    {
                        string sDeviceType = vDeviceItem.GetValueAsString( "DeviceType", "" );
                        // Exact string match; a hit leaves the device loop at once, so later
                        // devices and the indication test are skipped.
                        if ( DeviceTypes.Contains( sDeviceType ) )
                        {
                            bRVal = true;
                            break;
                        }
                    }

                    if ( Indications != null )
                    {
                        var vJobItems = vDeviceItem.FindMatchingItems( null, "Job", false );
                        foreach ( var vJobItem in vJobItems )
                        {
                            IList<IInformationItem> vDiagnosticContentDefinitions = vJobItem.FindMatchingItems( null, "ContentDefinition", false );
                            foreach ( IInformationItem vDiagnosticContentDefinition in vDiagnosticContentDefinitions )
                            {
                                // Never null, so the Contains call below needs no null check even
                                // when the parameter is missing.
                                IList<string> lsDeviceTypeParam = this.GetDeviceTypeParams( vDiagnosticContentDefinition );

                                foreach ( string sIndication in this.Indications )
                                {
                                    if ( lsDeviceTypeParam.Contains( sIndication ) )
                                    {
                                        bRVal = true;
                                        break;
                                    }
                                }
                                // Each enclosing loop re-checks bRVal, so one inner match unwinds
                                // every level up to the device loop.
                                if ( bRVal )
                                {
                                    break;
                                }
                            }
                            if ( bRVal )
                            {
                                break;
                            }
                        }
                        if ( bRVal )
                        {
                            break;
                        }
                    }
                }
            }

            return bRVal;
        }

        /// <summary>
        /// Splits DeviceTypeParameters on "//" and drops empty pieces, so "A//B////C" gives A, B,
        /// C. A null item or a missing or empty value gives an empty list.
        /// </summary>
        protected virtual IList<string> GetDeviceTypeParams( IInformationItem contentDefinitionItem )
        {
            IList<string> lsRVal = new List<string>();

            if ( contentDefinitionItem != null )
            {
                string sParamsString = contentDefinitionItem.GetValueAsString( "DeviceTypeParameters", null );
                if ( !string.IsNullOrEmpty( sParamsString ) )
                {
                    lsRVal = new List<string>( sParamsString.Split( new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries ) );
                }
            }

            return lsRVal;
        }
    }
}
