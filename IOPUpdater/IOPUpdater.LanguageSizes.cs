/*
 * Estimates disk sizes for the language and software-pool content that the form's checkboxes
 * select. Folders are measured through getfoldersize, and each result is cached on the TagClass
 * held in the matching language checkbox's Tag. languagesize totals one language: its checked pool
 * subfolders plus the rest of its folder with both pool subfolders taken out. PoolSize totals one
 * pool across every checked language that the given installed state does not already cover. Both
 * methods read and fill the same SizeGP, SizeSinamics and SizeCombined caches, so whichever runs
 * first pays for the folder walk and the other reuses the value; a cached zero counts as
 * unmeasured, and nothing here clears a cache.
 */
namespace IOPUpdater
{
    using System.Windows.Forms;

    public partial class IOPUpdater : Form
    {
        /// <summary>
        /// Returns the estimated size for one language name, or 0 for a name matching no branch.
        /// Each branch follows the same three steps. First it adds the GP pool size if GP_Pool_Box
        /// is checked, then the Sinamics pool size if Sinamics_Pool_Box is checked. Last it adds
        /// the language folder's size minus both pool subfolders. The language's checkbox Tag must
        /// hold a TagClass, because every branch casts it and writes into it. The language
        /// checkbox's own Checked state is never read here, so callers decide which languages to
        /// ask about.
        /// </summary>
        private long languagesize(string language)
        {
            // Stays 0 and is returned by the final line when language matches none of the names
            // below, null included, since == against a literal is simply false for null.
            long size = 0;

            // String == compares ordinally and case-sensitively, so "english" or "English " falls
            // through to the final return of 0. English is the only branch whose folders sit under
            // ifs; every other language measures under efs.
            if (language == "English")
            {
                // Pool content counts only when its pool checkbox is ticked, while the base folder
                // below counts no matter how either pool checkbox is set.
                if (this.GP_Pool_Box.Checked)
                {
                    // Zero marks an unmeasured cache, so the folder is walked only on the first
                    // call that needs it. A folder that really measures 0 is walked again on every
                    // call, because its cached value cannot be told apart from unmeasured.
                    if (((TagClass)this.English_Box.Tag).SizeGP == 0){
                        ((TagClass)this.English_Box.Tag).SizeGP = getfoldersize("ifs\\sd\\en\\gp");
                    }
                    // Reads the cache rather than the disk, so once a nonzero size is cached,
                    // later changes to the folder are not reflected in the total.
                    size += ((TagClass)this.English_Box.Tag).SizeGP;
                }
                // Independent of the GP check above, so both pools, one of them, or neither may be
                // added for the same language.
                if (this.Sinamics_Pool_Box.Checked)
                {
                    // This field is shared with PoolSize's sinamics branch for English_Box, so a
                    // value measured there is reused here and the other way round.
                    if (((TagClass)this.English_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.English_Box.Tag).SizeSinamics = getfoldersize("ifs\\sd\\en\\sinamics");
                    }
                    size += ((TagClass)this.English_Box.Tag).SizeSinamics;
                }
                // SizeCombined is the whole language folder, including its gp and sinamics
                // subfolders, so it is never added as it stands; both pools are subtracted from it
                // first.
                if (((TagClass)this.English_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.English_Box.Tag).SizeCombined = getfoldersize("ifs\\sd\\en");
                }
                // Both pool sizes are subtracted even when their checkboxes are unticked, which is
                // why PoolFolderSize fills any pool cache still at 0 instead of reading the field
                // directly. Example: combined 100, gp 30, sinamics 20 with only GP checked gives
                // 30 + (100 - (30 + 20)) = 80; with both checked 100; with neither 50.
                size += ((TagClass)this.English_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.English_Box.Tag).SizeGP, "ifs\\sd\\en\\gp") + PoolFolderSize(ref ((TagClass)this.English_Box.Tag).SizeSinamics, "ifs\\sd\\en\\sinamics"));
                // Each branch returns at once, so a call sums at most one language; totals over
                // several languages need one call each.
                return size;
            }
            else if (language == "German")
            {
                // German and every branch after it repeat the English steps with the efs root and
                // their own folder code. In each branch the checkbox and the folder code must name
                // the same language, because that checkbox's Tag is the only key for the cached
                // sizes.
                if (this.GP_Pool_Box.Checked)
                {
                    // This inline fill and PoolFolderSize in the subtraction below write the same
                    // field, so whichever runs first measures the folder and the other just reads
                    // the stored value.
                    if (((TagClass)this.German_Box.Tag).SizeGP == 0){
                        ((TagClass)this.German_Box.Tag).SizeGP = getfoldersize("efs\\sd\\de\\gp");
                    }
                    size += ((TagClass)this.German_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.German_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.German_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\de\\sinamics");
                    }
                    size += ((TagClass)this.German_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.German_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.German_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\de");
                }
                // C# evaluates operands left to right, so SizeCombined is read first and then
                // PoolFolderSize fills any pool cache the checks above skipped. By the time this
                // branch returns, all three German caches hold nonzero values unless a folder
                // measured 0.
                size += ((TagClass)this.German_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.German_Box.Tag).SizeGP, "efs\\sd\\de\\gp") + PoolFolderSize(ref ((TagClass)this.German_Box.Tag).SizeSinamics, "efs\\sd\\de\\sinamics"));
                // Returns the German total at once; the remaining comparisons are not evaluated.
                return size;
            }
            else if (language == "French")
            {
                // French sizes cache on French_Box's Tag and are measured under efs\sd\fr;
                // PoolSize uses the same box and folder code, so both methods agree on what the
                // cache holds.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.French_Box.Tag).SizeGP == 0){
                        ((TagClass)this.French_Box.Tag).SizeGP = getfoldersize("efs\\sd\\fr\\gp");
                    }
                    size += ((TagClass)this.French_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.French_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.French_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\fr\\sinamics");
                    }
                    size += ((TagClass)this.French_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.French_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.French_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\fr");
                }
                // Example with only Sinamics checked and caches empty: Sinamics measured at 12 is
                // added, combined 50 is measured, PoolFolderSize then measures gp at 18, giving 12
                // + (50 - 30) = 32.
                size += ((TagClass)this.French_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.French_Box.Tag).SizeGP, "efs\\sd\\fr\\gp") + PoolFolderSize(ref ((TagClass)this.French_Box.Tag).SizeSinamics, "efs\\sd\\fr\\sinamics"));
                // An unmatched name also yields 0, so callers cannot tell a missing branch from a
                // language with nothing to install.
                return size;
            }
            else if (language == "Italian")
            {
                // Italian measures under efs\sd\it. Example with both pools checked, gp 25,
                // sinamics 15 and combined 60: 25 + 15 + (60 - 40) = 60, the whole folder.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Italian_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Italian_Box.Tag).SizeGP = getfoldersize("efs\\sd\\it\\gp");
                    }
                    size += ((TagClass)this.Italian_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Italian_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Italian_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\it\\sinamics");
                    }
                    size += ((TagClass)this.Italian_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Italian_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Italian_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\it");
                }
                // When both pools are checked the added pool sizes cancel the subtracted ones, so
                // the result equals SizeCombined alone.
                size += ((TagClass)this.Italian_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Italian_Box.Tag).SizeGP, "efs\\sd\\it\\gp") + PoolFolderSize(ref ((TagClass)this.Italian_Box.Tag).SizeSinamics, "efs\\sd\\it\\sinamics"));
                return size;
            }
            else if (language == "Spanish")
            {
                // Spanish measures under efs\sd\sp, and PoolSize uses the same code for
                // Spanish_Box. The two must stay in step, because they share its cache.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Spanish_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Spanish_Box.Tag).SizeGP = getfoldersize("efs\\sd\\sp\\gp");
                    }
                    size += ((TagClass)this.Spanish_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Spanish_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Spanish_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\sp\\sinamics");
                    }
                    size += ((TagClass)this.Spanish_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Spanish_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Spanish_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\sp");
                }
                // Both PoolFolderSize calls run even when their pool boxes are ticked. By then the
                // fills above have made the caches nonzero, so no second walk happens.
                size += ((TagClass)this.Spanish_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Spanish_Box.Tag).SizeGP, "efs\\sd\\sp\\gp") + PoolFolderSize(ref ((TagClass)this.Spanish_Box.Tag).SizeSinamics, "efs\\sd\\sp\\sinamics"));
                return size;
            }
            else if (language == "Czech")
            {
                // Czech measures under efs\sd\cz. Example with neither pool checked: combined 40,
                // gp 10, sinamics 5 gives 0 + (40 - 15) = 25, the language's base content alone.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Czech_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Czech_Box.Tag).SizeGP = getfoldersize("efs\\sd\\cz\\gp");
                    }
                    size += ((TagClass)this.Czech_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Czech_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Czech_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\cz\\sinamics");
                    }
                    size += ((TagClass)this.Czech_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Czech_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Czech_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\cz");
                }
                // With neither pool box ticked, this line is the first to touch the gp and
                // sinamics caches, and it fills them through PoolFolderSize.
                size += ((TagClass)this.Czech_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Czech_Box.Tag).SizeGP, "efs\\sd\\cz\\gp") + PoolFolderSize(ref ((TagClass)this.Czech_Box.Tag).SizeSinamics, "efs\\sd\\cz\\sinamics"));
                return size;
            }
            else if (language == "Polish")
            {
                // Polish measures under efs\sd\pl, with its caches on Polish_Box's Tag.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Polish_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Polish_Box.Tag).SizeGP = getfoldersize("efs\\sd\\pl\\gp");
                    }
                    size += ((TagClass)this.Polish_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Polish_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Polish_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\pl\\sinamics");
                    }
                    size += ((TagClass)this.Polish_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Polish_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Polish_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\pl");
                }
                // The ref argument lets PoolFolderSize write straight into the TagClass object
                // held by the Tag. This compiles only because TagClass is a reference type, since
                // a field of a cast value-type result could not be passed by ref or assigned.
                size += ((TagClass)this.Polish_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Polish_Box.Tag).SizeGP, "efs\\sd\\pl\\gp") + PoolFolderSize(ref ((TagClass)this.Polish_Box.Tag).SizeSinamics, "efs\\sd\\pl\\sinamics"));
                return size;
            }
            else if (language == "Russian")
            {
                // Russian measures under efs\sd\ru; same three steps, same shared caches on
                // Russian_Box's Tag.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Russian_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Russian_Box.Tag).SizeGP = getfoldersize("efs\\sd\\ru\\gp");
                    }
                    size += ((TagClass)this.Russian_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Russian_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Russian_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\ru\\sinamics");
                    }
                    size += ((TagClass)this.Russian_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Russian_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Russian_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\ru");
                }
                // The Russian total is only as fresh as its oldest cached field, since any nonzero
                // cache is reused and never remeasured.
                size += ((TagClass)this.Russian_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Russian_Box.Tag).SizeGP, "efs\\sd\\ru\\gp") + PoolFolderSize(ref ((TagClass)this.Russian_Box.Tag).SizeSinamics, "efs\\sd\\ru\\sinamics"));
                return size;
            }
            else if (language == "Turkish")
            {
                // Turkish measures under efs\sd\tr. Branch order carries no meaning, because the
                // names compared are all distinct.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Turkish_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Turkish_Box.Tag).SizeGP = getfoldersize("efs\\sd\\tr\\gp");
                    }
                    size += ((TagClass)this.Turkish_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Turkish_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Turkish_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\tr\\sinamics");
                    }
                    size += ((TagClass)this.Turkish_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Turkish_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Turkish_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\tr");
                }
                size += ((TagClass)this.Turkish_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Turkish_Box.Tag).SizeGP, "efs\\sd\\tr\\gp") + PoolFolderSize(ref ((TagClass)this.Turkish_Box.Tag).SizeSinamics, "efs\\sd\\tr\\sinamics"));
                return size;
            }
            else if (language == "Dutch")
            {
                // Dutch measures under efs\sd\nl, with its caches on Dutch_Box's Tag.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Dutch_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Dutch_Box.Tag).SizeGP = getfoldersize("efs\\sd\\nl\\gp");
                    }
                    size += ((TagClass)this.Dutch_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Dutch_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Dutch_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\nl\\sinamics");
                    }
                    size += ((TagClass)this.Dutch_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Dutch_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Dutch_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\nl");
                }
                size += ((TagClass)this.Dutch_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Dutch_Box.Tag).SizeGP, "efs\\sd\\nl\\gp") + PoolFolderSize(ref ((TagClass)this.Dutch_Box.Tag).SizeSinamics, "efs\\sd\\nl\\sinamics"));
                return size;
            }
            else if (language == "Portuguese")
            {
                // Portuguese measures under efs\sd\pt, with its caches on Portuguese_Box's Tag.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Portuguese_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Portuguese_Box.Tag).SizeGP = getfoldersize("efs\\sd\\pt\\gp");
                    }
                    size += ((TagClass)this.Portuguese_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Portuguese_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Portuguese_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\pt\\sinamics");
                    }
                    size += ((TagClass)this.Portuguese_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Portuguese_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Portuguese_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\pt");
                }
                size += ((TagClass)this.Portuguese_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Portuguese_Box.Tag).SizeGP, "efs\\sd\\pt\\gp") + PoolFolderSize(ref ((TagClass)this.Portuguese_Box.Tag).SizeSinamics, "efs\\sd\\pt\\sinamics"));
                return size;
            }
            else if (language == "Swedish")
            {
                // Swedish measures under efs\sd\se, and PoolSize uses the same code for
                // Swedish_Box.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Swedish_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Swedish_Box.Tag).SizeGP = getfoldersize("efs\\sd\\se\\gp");
                    }
                    size += ((TagClass)this.Swedish_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Swedish_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Swedish_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\se\\sinamics");
                    }
                    size += ((TagClass)this.Swedish_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Swedish_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Swedish_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\se");
                }
                size += ((TagClass)this.Swedish_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Swedish_Box.Tag).SizeGP, "efs\\sd\\se\\gp") + PoolFolderSize(ref ((TagClass)this.Swedish_Box.Tag).SizeSinamics, "efs\\sd\\se\\sinamics"));
                return size;
            }
            else if (language == "Finnish")
            {
                // Finnish measures under efs\sd\fi, with its caches on Finnish_Box's Tag.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Finnish_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Finnish_Box.Tag).SizeGP = getfoldersize("efs\\sd\\fi\\gp");
                    }
                    size += ((TagClass)this.Finnish_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Finnish_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Finnish_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\fi\\sinamics");
                    }
                    size += ((TagClass)this.Finnish_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Finnish_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Finnish_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\fi");
                }
                size += ((TagClass)this.Finnish_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Finnish_Box.Tag).SizeGP, "efs\\sd\\fi\\gp") + PoolFolderSize(ref ((TagClass)this.Finnish_Box.Tag).SizeSinamics, "efs\\sd\\fi\\sinamics"));
                return size;
            }
            else if (language == "Chinese")
            {
                // Chinese measures under efs\sd\cn, with its caches on Chinese_Box's Tag.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Chinese_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Chinese_Box.Tag).SizeGP = getfoldersize("efs\\sd\\cn\\gp");
                    }
                    size += ((TagClass)this.Chinese_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Chinese_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Chinese_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\cn\\sinamics");
                    }
                    size += ((TagClass)this.Chinese_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Chinese_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Chinese_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\cn");
                }
                size += ((TagClass)this.Chinese_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Chinese_Box.Tag).SizeGP, "efs\\sd\\cn\\gp") + PoolFolderSize(ref ((TagClass)this.Chinese_Box.Tag).SizeSinamics, "efs\\sd\\cn\\sinamics"));
                return size;
            }
            else if (language == "Hungarian")
            {
                // Hungarian measures under efs\sd\hu, with its caches on Hungarian_Box's Tag.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Hungarian_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Hungarian_Box.Tag).SizeGP = getfoldersize("efs\\sd\\hu\\gp");
                    }
                    size += ((TagClass)this.Hungarian_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Hungarian_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Hungarian_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\hu\\sinamics");
                    }
                    size += ((TagClass)this.Hungarian_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Hungarian_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Hungarian_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\hu");
                }
                size += ((TagClass)this.Hungarian_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Hungarian_Box.Tag).SizeGP, "efs\\sd\\hu\\gp") + PoolFolderSize(ref ((TagClass)this.Hungarian_Box.Tag).SizeSinamics, "efs\\sd\\hu\\sinamics"));
                return size;
            }
            else if (language == "Custom")
            {
                // Custom is matched by name like any language and measured under efs\sd\xx, with
                // its caches on Custom_Box's Tag.
                if (this.GP_Pool_Box.Checked)
                {
                    if (((TagClass)this.Custom_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Custom_Box.Tag).SizeGP = getfoldersize("efs\\sd\\xx\\gp");
                    }
                    size += ((TagClass)this.Custom_Box.Tag).SizeGP;
                }
                if (this.Sinamics_Pool_Box.Checked)
                {
                    if (((TagClass)this.Custom_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Custom_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\xx\\sinamics");
                    }
                    size += ((TagClass)this.Custom_Box.Tag).SizeSinamics;
                }
                if (((TagClass)this.Custom_Box.Tag).SizeCombined == 0)
                {
                    ((TagClass)this.Custom_Box.Tag).SizeCombined = getfoldersize("efs\\sd\\xx");
                }
                size += ((TagClass)this.Custom_Box.Tag).SizeCombined - (PoolFolderSize(ref ((TagClass)this.Custom_Box.Tag).SizeGP, "efs\\sd\\xx\\gp") + PoolFolderSize(ref ((TagClass)this.Custom_Box.Tag).SizeSinamics, "efs\\sd\\xx\\sinamics"));
                // The last matched branch; a name past this point gets the fallback return.
                return size;
            }
            // Reached only when no branch matched, returning the untouched 0.
            return size;
        }
        // A pool folder's size, measured once: both pools come out of a language's combined size, chosen or not
        private long PoolFolderSize(ref long cached, string querypath)
        {
            // Uses the same zero-means-unmeasured rule as the inline checks in languagesize and
            // PoolSize, so all three paths treat a cache alike.
            if (cached == 0)
            {
                // Assigning through ref stores the measurement in the caller's TagClass field, so
                // later calls from either method skip the walk.
                cached = getfoldersize(querypath);
            }
            return cached;
        }
        /// <summary>
        /// Sums one pool's size across checked languages when SoftwarePool is "gp" or "sinamics".
        /// Any other string, including different case, returns 0. A language counts when its box is
        /// checked and CurrentIOP lacks either the pool or that language; English is tested against
        /// the pool flag alone. Unlike languagesize, this ignores the pool checkboxes and adds no
        /// base language folder. Only SizeGP or SizeSinamics is read or filled, never SizeCombined.
        /// </summary>
        private long PoolSize(string SoftwarePool, IOP_Installed_State CurrentIOP)
        {
            // Accumulates one language at a time; languages that fail their test add nothing.
            long size = 0;
            // This branch reads and fills only SizeGP for each language; the sinamics branch below
            // touches only SizeSinamics.
            if (SoftwarePool == "gp")
            {
                // English has no language flag in this test, so its gp content counts only when gp
                // itself is missing from CurrentIOP.
                if (this.English_Box.Checked && CurrentIOP.gp == false)
                {
                    // Same cache field languagesize fills for English GP, so a size measured in
                    // either method is shared.
                    if (((TagClass)this.English_Box.Tag).SizeGP == 0){
                        ((TagClass)this.English_Box.Tag).SizeGP = getfoldersize("ifs\\sd\\en\\gp");
                    }
                    size += ((TagClass)this.English_Box.Tag).SizeGP;
                }
                // A non-English language counts when either the pool or the language is missing.
                // Example: gp installed and German installed skips it. Gp installed but German not
                // adds German's gp size. Gp missing adds it whatever German's flag says.
                if (this.German_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.German == false)))
                {
                    if (((TagClass)this.German_Box.Tag).SizeGP == 0){
                        ((TagClass)this.German_Box.Tag).SizeGP = getfoldersize("efs\\sd\\de\\gp");
                    }
                    size += ((TagClass)this.German_Box.Tag).SizeGP;
                }
                // && stops at an unchecked box, so CurrentIOP's fields are read only for checked
                // languages.
                if (this.French_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.French == false)))
                {
                    if (((TagClass)this.French_Box.Tag).SizeGP == 0){
                        ((TagClass)this.French_Box.Tag).SizeGP = getfoldersize("efs\\sd\\fr\\gp");
                    }
                    size += ((TagClass)this.French_Box.Tag).SizeGP;
                }
                if (this.Italian_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Italian == false)))
                {
                    if (((TagClass)this.Italian_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Italian_Box.Tag).SizeGP = getfoldersize("efs\\sd\\it\\gp");
                    }
                    size += ((TagClass)this.Italian_Box.Tag).SizeGP;
                }
                if (this.Spanish_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Spanish == false)))
                {
                    if (((TagClass)this.Spanish_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Spanish_Box.Tag).SizeGP = getfoldersize("efs\\sd\\sp\\gp");
                    }
                    size += ((TagClass)this.Spanish_Box.Tag).SizeGP;
                }
                // Czech is tested with CurrentIOP.Czech; each language reads its own flag next to
                // the shared pool flag.
                if (this.Czech_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Czech == false)))
                {
                    if (((TagClass)this.Czech_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Czech_Box.Tag).SizeGP = getfoldersize("efs\\sd\\cz\\gp");
                    }
                    size += ((TagClass)this.Czech_Box.Tag).SizeGP;
                }
                if (this.Polish_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Polish == false)))
                {
                    if (((TagClass)this.Polish_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Polish_Box.Tag).SizeGP = getfoldersize("efs\\sd\\pl\\gp");
                    }
                    size += ((TagClass)this.Polish_Box.Tag).SizeGP;
                }
                if (this.Russian_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Russian == false)))
                {
                    if (((TagClass)this.Russian_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Russian_Box.Tag).SizeGP = getfoldersize("efs\\sd\\ru\\gp");
                    }
                    size += ((TagClass)this.Russian_Box.Tag).SizeGP;
                }
                if (this.Turkish_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Turkish == false)))
                {
                    if (((TagClass)this.Turkish_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Turkish_Box.Tag).SizeGP = getfoldersize("efs\\sd\\tr\\gp");
                    }
                    size += ((TagClass)this.Turkish_Box.Tag).SizeGP;
                }
                // Example: with gp missing, every checked language from English to Custom adds its
                // gp size, so the total is the sum over all checked boxes.
                if (this.Dutch_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Dutch == false)))
                {
                    if (((TagClass)this.Dutch_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Dutch_Box.Tag).SizeGP = getfoldersize("efs\\sd\\nl\\gp");
                    }
                    size += ((TagClass)this.Dutch_Box.Tag).SizeGP;
                }
                if (this.Portuguese_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Portuguese == false)))
                {
                    if (((TagClass)this.Portuguese_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Portuguese_Box.Tag).SizeGP = getfoldersize("efs\\sd\\pt\\gp");
                    }
                    size += ((TagClass)this.Portuguese_Box.Tag).SizeGP;
                }
                if (this.Swedish_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Swedish == false)))
                {
                    if (((TagClass)this.Swedish_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Swedish_Box.Tag).SizeGP = getfoldersize("efs\\sd\\se\\gp");
                    }
                    size += ((TagClass)this.Swedish_Box.Tag).SizeGP;
                }
                // Chinese is tested before Finnish here, the reverse of languagesize's order; the
                // sizes are only added, so order leaves the total unchanged.
                if (this.Chinese_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Chinese == false)))
                {
                    if (((TagClass)this.Chinese_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Chinese_Box.Tag).SizeGP = getfoldersize("efs\\sd\\cn\\gp");
                    }
                    size += ((TagClass)this.Chinese_Box.Tag).SizeGP;
                }
                if (this.Finnish_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Finnish == false)))
                {
                    if (((TagClass)this.Finnish_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Finnish_Box.Tag).SizeGP = getfoldersize("efs\\sd\\fi\\gp");
                    }
                    size += ((TagClass)this.Finnish_Box.Tag).SizeGP;
                }
                if (this.Hungarian_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Hungarian == false)))
                {
                    if (((TagClass)this.Hungarian_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Hungarian_Box.Tag).SizeGP = getfoldersize("efs\\sd\\hu\\gp");
                    }
                    size += ((TagClass)this.Hungarian_Box.Tag).SizeGP;
                }
                // Custom uses CurrentIOP.Custom as its language flag, the same way as the named
                // languages.
                if (this.Custom_Box.Checked
                && ((CurrentIOP.gp == false) || (CurrentIOP.Custom == false)))
                {
                    if (((TagClass)this.Custom_Box.Tag).SizeGP == 0){
                        ((TagClass)this.Custom_Box.Tag).SizeGP = getfoldersize("efs\\sd\\xx\\gp");
                    }
                    // Last gp addition; control then skips the sinamics branch and returns the gp
                    // sum.
                    size += ((TagClass)this.Custom_Box.Tag).SizeGP;
                }
            }

            else if (SoftwarePool == "sinamics")
            {
                // English again keys only on the pool flag, here CurrentIOP.sinamics.
                if (this.English_Box.Checked
                && CurrentIOP.sinamics == false)
                {
                    // Shared with languagesize's English Sinamics cache, so whichever method asks
                    // first walks the folder.
                    if (((TagClass)this.English_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.English_Box.Tag).SizeSinamics = getfoldersize("ifs\\sd\\en\\sinamics");
                    }
                    size += ((TagClass)this.English_Box.Tag).SizeSinamics;
                }
                // Example: sinamics installed and German missing adds German's sinamics size;
                // sinamics and German both installed skips it.
                if (this.German_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.German == false)))
                {
                    if (((TagClass)this.German_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.German_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\de\\sinamics");
                    }
                    size += ((TagClass)this.German_Box.Tag).SizeSinamics;
                }
                if (this.French_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.French == false)))
                {
                    if (((TagClass)this.French_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.French_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\fr\\sinamics");
                    }
                    size += ((TagClass)this.French_Box.Tag).SizeSinamics;
                }
                if (this.Italian_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Italian == false)))
                {
                    if (((TagClass)this.Italian_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Italian_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\it\\sinamics");
                    }
                    size += ((TagClass)this.Italian_Box.Tag).SizeSinamics;
                }
                // Spanish reads efs\sd\sp\sinamics, the same folder code the gp branch and
                // languagesize use.
                if (this.Spanish_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Spanish == false)))
                {
                    if (((TagClass)this.Spanish_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Spanish_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\sp\\sinamics");
                    }
                    size += ((TagClass)this.Spanish_Box.Tag).SizeSinamics;
                }
                if (this.Czech_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Czech == false)))
                {
                    if (((TagClass)this.Czech_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Czech_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\cz\\sinamics");
                    }
                    size += ((TagClass)this.Czech_Box.Tag).SizeSinamics;
                }
                if (this.Polish_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Polish == false)))
                {
                    if (((TagClass)this.Polish_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Polish_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\pl\\sinamics");
                    }
                    size += ((TagClass)this.Polish_Box.Tag).SizeSinamics;
                }
                if (this.Russian_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Russian == false)))
                {
                    if (((TagClass)this.Russian_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Russian_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\ru\\sinamics");
                    }
                    size += ((TagClass)this.Russian_Box.Tag).SizeSinamics;
                }
                // Turkish counts under the same either-missing rule as every non-English language.
                if (this.Turkish_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Turkish == false)))
                {
                    if (((TagClass)this.Turkish_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Turkish_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\tr\\sinamics");
                    }
                    size += ((TagClass)this.Turkish_Box.Tag).SizeSinamics;
                }
                if (this.Dutch_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Dutch == false)))
                {
                    if (((TagClass)this.Dutch_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Dutch_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\nl\\sinamics");
                    }
                    size += ((TagClass)this.Dutch_Box.Tag).SizeSinamics;
                }
                if (this.Portuguese_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Portuguese == false)))
                {
                    if (((TagClass)this.Portuguese_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Portuguese_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\pt\\sinamics");
                    }
                    size += ((TagClass)this.Portuguese_Box.Tag).SizeSinamics;
                }
                if (this.Swedish_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Swedish == false)))
                {
                    if (((TagClass)this.Swedish_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Swedish_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\se\\sinamics");
                    }
                    size += ((TagClass)this.Swedish_Box.Tag).SizeSinamics;
                }
                // As in the gp branch, Chinese comes before Finnish, and the order has no effect
                // on the sum.
                if (this.Chinese_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Chinese == false)))
                {
                    if (((TagClass)this.Chinese_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Chinese_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\cn\\sinamics");
                    }
                    size += ((TagClass)this.Chinese_Box.Tag).SizeSinamics;
                }
                if (this.Finnish_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Finnish == false)))
                {
                    if (((TagClass)this.Finnish_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Finnish_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\fi\\sinamics");
                    }
                    size += ((TagClass)this.Finnish_Box.Tag).SizeSinamics;
                }
                if (this.Hungarian_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Hungarian == false)))
                {
                    if (((TagClass)this.Hungarian_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Hungarian_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\hu\\sinamics");
                    }
                    size += ((TagClass)this.Hungarian_Box.Tag).SizeSinamics;
                }
                // Custom's sinamics content is tested against CurrentIOP.Custom just like the
                // named languages.
                if (this.Custom_Box.Checked
                && ((CurrentIOP.sinamics == false) || (CurrentIOP.Custom == false)))
                {
                    if (((TagClass)this.Custom_Box.Tag).SizeSinamics == 0){
                        ((TagClass)this.Custom_Box.Tag).SizeSinamics = getfoldersize("efs\\sd\\xx\\sinamics");
                    }
                    size += ((TagClass)this.Custom_Box.Tag).SizeSinamics;
                }
            }
            // Sum of whichever pool branch ran, or 0 when SoftwarePool matched neither string or
            // no checked box qualified.
            return size;
        }
    }
}
