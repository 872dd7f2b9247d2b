/*
 * Places continuation text notes around a spool assembly. GetConnectionData gathers every
 * connector on the spool's elements that links to another assembly. It pairs each one with the
 * unit direction from the spool center to that connector. PlaceContinuationNotes turns each pair
 * into a note in the given view. The note reads the optional prefix, the connected assembly's
 * name, then the optional suffix. It sits a fixed distance from the connector and can carry an arc
 * leader that ends on the connector.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Annotations
{
    class TextNotes
    {
        public static List<(ConnectorData_Revit, XYZ)> GetConnectionData(Spools.SpoolAssembly spool)
        {
            List<(ConnectorData_Revit, XYZ)> lConnectionData = new List<(ConnectorData_Revit, XYZ)>();

            foreach (var element in spool.SpoolElements)
            {
                var connections = element.ConnectorDatas.OfType<ConnectorData_Revit>().Where(p => p.IsConnectedToOtherAssembly(spool.Assembly));

                foreach (var connection in connections)
                {
                    // With no spool center, every connector is skipped, so the result is empty and
                    // no notes are placed.
                    if (spool.Center != null)
                    {
                        XYZ dir = spool.Center.DirectionTo(connection.CoordinateXYZ).Normalize();
                        lConnectionData.Add((connection, dir));
                    }
                }
            }

            return lConnectionData;
        }

        public static List<TextNote> PlaceContinuationNotes(TextNoteType type, string prefix, string suffix,
            View view, Spools.SpoolAssembly spool, bool addLeader)
        {
            // Distance the note origin is moved from the connector along the plane's X vector.
            double offSet = 1;
            List<(ConnectorData_Revit, XYZ)> lConnectionData = GetConnectionData(spool);
            List<TextNote> lTextNotes = new List<TextNote>();

            foreach (var connectionData in lConnectionData)
            {
                // Example: prefix "TO", suffix blank and connected assembly "S-12" give "TO S-12".
                // Blank or whitespace parts add no stray spaces.
                string noteText = string.Empty;
                
                if(!string.IsNullOrWhiteSpace(prefix))
                {
                    noteText += prefix + " ";
                }
                noteText += connectionData.Item1.ConnectedAssembly.Name;
                if (!string.IsNullOrWhiteSpace(suffix))
                {
					noteText +=  " " + suffix;
				}

                XYZ connectionOrigin = connectionData.Item1.CoordinateXYZ;

                // The plane's normal is the outward direction, so its XVec lies perpendicular to
                // it. The note is placed beside the connector rather than further out along the
                // pipe direction.
                Plane planeConnector = Plane.CreateByNormalAndOrigin(connectionData.Item2, connectionOrigin);
                XYZ noteOrigin = connectionOrigin.Add(planeConnector.XVec.Multiply(offSet));

                // TextNote.Create changes the document, so the caller must hold an open
                // transaction.
                TextNote textNote = TextNote.Create(view.Document, view.Id, noteOrigin, noteText, type.Id);

                if (addLeader)
                {
                    var leader = textNote.AddLeader(TextNoteLeaderTypes.TNLT_ARC_R);
                    textNote.LeaderLeftAttachment = Autodesk.Revit.DB.LeaderAtachement.BottomLine;
                    
                    // The leader end is set to the connector itself, so the arc points from the
                    // note back to the connection point.
                    leader.End = connectionOrigin;
                }
                lTextNotes.Add(textNote);
            }

            return lTextNotes;
        }
    }
}
