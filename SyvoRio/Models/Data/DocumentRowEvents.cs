/*
 * Declares three callback signatures, each handed the single DocumentRow that was added, deleted
 * or copied.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public delegate void DocumentRowAddedEvent(DocumentRow row);
    public delegate void DocumentRowDeletedEvent(DocumentRow row);
    public delegate void DocumentRowCopiedEvent(DocumentRow row);
}
