/*
 * Works out which language packs and wizard packages are already on the connected device, and
 * updates the language checkboxes and a predicted disk-space total to match.
 * SelectiveCheckboxEnabler handles one language string per call. It takes a running total and
 * returns it, adding that language's size only when the language's box is checked and the language
 * is not yet installed. It reads installed flags from Globals.CURRENTIOP and calls
 * CheckLanguagesInstalled only when Globals.CURRENT_IOP_STATE_VALID is false. That scan fills the
 * global from folders and mgm.bin files on the drive and marks it valid, so later calls reuse the
 * cached state. Checkbox changes go through Invoke so they run on the form's UI thread.
 */
namespace IOPUpdater
{
    using System.IO;
    using System.Windows.Forms;

    public partial class IOPUpdater : Form
    {
        /// <summary>
        /// Sixteen language checkboxes, matched one-to-one with the lang strings that
        /// SelectiveCheckboxEnabler compares against. A new language needs a field here, a block
        /// there, a matching flag on IOP_Installed_State and a folder probe in
        /// CheckLanguagesInstalled.
        /// </summary>
        private CheckBox English_Box;
        private CheckBox French_Box;
        private CheckBox German_Box;
        private CheckBox Czech_Box;
        private CheckBox Italian_Box;
        private CheckBox Spanish_Box;
        private CheckBox Turkish_Box;
        private CheckBox Portuguese_Box;
        private CheckBox Swedish_Box;
        private CheckBox Russian_Box;
        private CheckBox Polish_Box;
        private CheckBox Dutch_Box;
        private CheckBox Finnish_Box;
        private CheckBox Chinese_Box;
        private CheckBox Hungarian_Box;
        /// <summary>
        /// Custom_Box answers to the lang string "Custom", and its installed flag comes from the
        /// efs/sd/xx folder probe.
        /// </summary>
        private CheckBox Custom_Box;

        /// <summary>
        /// Handles one language per call. An installed language gets its box forced to checked and
        /// disabled, and adds nothing to the total. A language that is not installed adds its size
        /// only if its box is checked, and its box is enabled only when that size is nonzero.
        /// Example: predictedusedspace 1000, lang "French", French not installed, French_Box
        /// checked, languagesize 250; the method returns 1250 and leaves French_Box enabled. A lang
        /// that matches no block comes back unchanged.
        /// </summary>
        private long SelectiveCheckboxEnabler(long predictedusedspace, string lang)
        {
            // Only the language flags of curr are read in this method; none of its wizard flags
            // are used here.
            IOP_Installed_State curr;

            // The drive is scanned lazily. CheckLanguagesInstalled sets CURRENT_IOP_STATE_VALID to
            // true and returns Globals.CURRENTIOP, so both branches work from the same global data
            // and later calls skip the file system.
            if (!Globals.CURRENT_IOP_STATE_VALID)
            {
                curr = this.CheckLanguagesInstalled();
            }
            else
            {
                curr = Globals.CURRENTIOP;
            }

            // Paired with EnableCheckedChanged just before the return, and there is no return
            // statement between them. An early return added inside the language blocks would skip
            // EnableCheckedChanged and leave the Checked = true assignments outside the pair.
            DisableCheckedChanged();
            // The size is computed for every call, even when the language turns out to be
            // installed or lang matches no block. For a language that is not installed, a size of
            // 0 is what disables its box below.
            long tempsize = this.languagesize(lang);

            // The blocks are separate if statements rather than else-if. Because lang can equal
            // only one literal, at most one block runs per call, and the order of the blocks has
            // no effect on the result.
            if (lang == "English")
            {
                // English differs from every other language here. When it is not installed, its
                // Enabled state is never touched, so a tempsize of 0 leaves English_Box as enabled
                // or disabled as it already was.
                if (curr.English)
                {
                    // Invoke runs the delegate synchronously on the thread that owns the form, so
                    // the change has been applied before this method continues. Disabling and
                    // checking use two separate round trips to the UI thread.
                    this.Invoke((MethodInvoker)delegate
                    {
                        English_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        English_Box.Checked = true;
                    });
                }
                else if (English_Box.Checked)
                {
                    // Example: running total 500, English checked and not installed, tempsize 120;
                    // the total becomes 620.
                    predictedusedspace = predictedusedspace + tempsize;
                }
            }

            // German and every later language follow one pattern. If installed, the box is
            // disabled and checked. Otherwise the size is added if the box is checked, then the
            // box is enabled for a nonzero size and disabled for zero.
            if (lang == "German")
            {
                if (curr.German)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        German_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        German_Box.Checked = true;
                    });
                }
                else
                {
                    // Checked is read before Enabled is changed. When tempsize is 0, a checked box
                    // still takes this branch, but it adds 0, so the total is unaffected either
                    // way.
                    if (German_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    // A zero size disables the box without clearing Checked, so a box that was
                    // checked before stays checked while greyed out.
                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            German_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            German_Box.Enabled = false;
                        });
                    }
                }
            }

            // Example: French installed, tempsize 300; French_Box is disabled and checked, and the
            // total passes through unchanged because the installed branch never adds.
            if (lang == "French")
            {
                if (curr.French)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        French_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        French_Box.Checked = true;
                    });
                }
                else
                {
                    if (French_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    // Enabling only for a nonzero size keeps the user from choosing a language
                    // whose size came back as 0.
                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            French_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            French_Box.Enabled = false;
                        });
                    }
                }
            }

            if (lang == "Italian")
            {
                if (curr.Italian)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Italian_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Italian_Box.Checked = true;
                    });
                }
                else
                {
                    if (Italian_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Italian_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Italian_Box.Enabled = false;
                        });
                    }
                }
            }

            if (lang == "Spanish")
            {
                if (curr.Spanish)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Spanish_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Spanish_Box.Checked = true;
                    });
                }
                else
                {
                    if (Spanish_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Spanish_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Spanish_Box.Enabled = false;
                        });
                    }
                }
            }

            // Example: Czech not installed, Czech_Box unchecked, tempsize 80; the total is
            // unchanged and the box is enabled, so the user can still check it.
            if (lang == "Czech")
            {
                if (curr.Czech)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Czech_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Czech_Box.Checked = true;
                    });
                }
                else
                {
                    if (Czech_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Czech_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Czech_Box.Enabled = false;
                        });
                    }
                }
            }

            if (lang == "Polish")
            {
                if (curr.Polish)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Polish_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Polish_Box.Checked = true;
                    });
                }
                else
                {
                    if (Polish_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Polish_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Polish_Box.Enabled = false;
                        });
                    }
                }
            }

            // Example: Russian not installed, tempsize 0; Russian_Box is disabled and the total is
            // unchanged, whether or not the box was checked.
            if (lang == "Russian")
            {
                if (curr.Russian)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Russian_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Russian_Box.Checked = true;
                    });
                }
                else
                {
                    if (Russian_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Russian_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Russian_Box.Enabled = false;
                        });
                    }
                }
            }

            if (lang == "Swedish")
            {
                if (curr.Swedish)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Swedish_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Swedish_Box.Checked = true;
                    });
                }
                else
                {
                    if (Swedish_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Swedish_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Swedish_Box.Enabled = false;
                        });
                    }
                }
            }

            if (lang == "Portuguese")
            {
                if (curr.Portuguese)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Portuguese_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Portuguese_Box.Checked = true;
                    });
                }
                else
                {
                    if (Portuguese_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Portuguese_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Portuguese_Box.Enabled = false;
                        });
                    }
                }
            }

            if (lang == "Turkish")
            {
                if (curr.Turkish)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Turkish_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Turkish_Box.Checked = true;
                    });
                }
                else
                {
                    if (Turkish_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Turkish_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Turkish_Box.Enabled = false;
                        });
                    }
                }
            }

            // Dutch is reported installed when CheckLanguagesInstalled finds the efs/sd/nl folder.
            // Each language's flag comes from its own two-letter folder there.
            if (lang == "Dutch")
            {
                if (curr.Dutch)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Dutch_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Dutch_Box.Checked = true;
                    });
                }
                else
                {
                    if (Dutch_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Dutch_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Dutch_Box.Enabled = false;
                        });
                    }
                }
            }

            // Chinese follows the same rules as the blocks above. Its installed flag comes from
            // the efs/sd/cn folder probe.
            if (lang == "Chinese")
            {
                if (curr.Chinese)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Chinese_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Chinese_Box.Checked = true;
                    });
                }
                else
                {
                    if (Chinese_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Chinese_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Chinese_Box.Enabled = false;
                        });
                    }
                }
            }

            if (lang == "Finnish")
            {
                if (curr.Finnish)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Finnish_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Finnish_Box.Checked = true;
                    });
                }
                else
                {
                    if (Finnish_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Finnish_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Finnish_Box.Enabled = false;
                        });
                    }
                }
            }

            if (lang == "Hungarian")
            {
                if (curr.Hungarian)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Hungarian_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Hungarian_Box.Checked = true;
                    });
                }
                else
                {
                    if (Hungarian_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Hungarian_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Hungarian_Box.Enabled = false;
                        });
                    }
                }
            }
            // Custom is handled exactly like the non-English languages. Its block is last only by
            // position, since at most one block matches.
            if (lang == "Custom")
            {
                if (curr.Custom)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        Custom_Box.Enabled = false;
                    });

                    this.Invoke((MethodInvoker)delegate
                    {
                        Custom_Box.Checked = true;
                    });
                }
                else
                {
                    if (Custom_Box.Checked)
                    {
                        predictedusedspace = predictedusedspace + tempsize;
                    }

                    if (tempsize != 0)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Custom_Box.Enabled = true;
                        });
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            Custom_Box.Enabled = false;
                        });
                    }
                }
            }

            // This runs only after every box update has finished, because each Invoke above waits
            // for the UI thread.
            EnableCheckedChanged();

            // Calls can be chained: passing each returned value as the next call's
            // predictedusedspace totals the space for several languages.
            return predictedusedspace;
        }

        /// <summary>
        /// Iterates through connected drive and determines which language directories are on the drive.
        /// </summary>
        /// <returns>Returns filled out IOP_Installed_State structure.</returns>
        private IOP_Installed_State CheckLanguagesInstalled()
        {
            // Every probe joins this drive string with a relative path written with forward
            // slashes. All results are written into Globals.CURRENTIOP rather than a local copy.
            string connectedMass = Globals.CONNECTED_MASS_STORE_DRIVELETTER;

            // English is the only language probed under ifs/sd/en rather than efs/sd. Its two
            // subfolders set the gp and sinamics flags separately before English itself is
            // decided.
            if (Directory.Exists(Path.Combine(connectedMass, @"ifs/sd/en/gp")))
            {
                Globals.CURRENTIOP.gp = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"ifs/sd/en/sinamics")))
            {
                Globals.CURRENTIOP.sinamics = true;
            }

            // English is true when either subfolder exists. Example: only ifs/sd/en/sinamics is
            // present, so sinamics and English become true and gp is left as it was.
            if (Directory.Exists(Path.Combine(connectedMass, @"ifs/sd/en/gp")) || Directory.Exists(Path.Combine(connectedMass, @"ifs/sd/en/sinamics")))
            {
                Globals.CURRENTIOP.English = true;
            }

            // Language flags are only ever set to true here, never false. A flag that is already
            // true in Globals.CURRENTIOP stays true even if its folder is no longer on the drive.
            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/de")))
            {
                Globals.CURRENTIOP.German = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/fr")))
            {
                Globals.CURRENTIOP.French = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/it")))
            {
                Globals.CURRENTIOP.Italian = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/sp")))
            {
                Globals.CURRENTIOP.Spanish = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/cz")))
            {
                Globals.CURRENTIOP.Czech = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/pl")))
            {
                Globals.CURRENTIOP.Polish = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/ru")))
            {
                Globals.CURRENTIOP.Russian = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/se")))
            {
                Globals.CURRENTIOP.Swedish = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/pt")))
            {
                Globals.CURRENTIOP.Portuguese = true;
            }

            // Each language maps to one folder. If the folder exists, the flag is set; if it is
            // missing, the flag keeps its previous value.
            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/tr")))
            {
                Globals.CURRENTIOP.Turkish = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/nl")))
            {
                Globals.CURRENTIOP.Dutch = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/cn")))
            {
                Globals.CURRENTIOP.Chinese = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/fi")))
            {
                Globals.CURRENTIOP.Finnish = true;
            }

            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/hu")))
            {
                Globals.CURRENTIOP.Hungarian = true;
            }

            // The xx folder is the probe for the Custom language and follows the same set-only
            // rule.
            if (Directory.Exists(Path.Combine(connectedMass, @"efs/sd/xx")))
            {
                Globals.CURRENTIOP.Custom = true;
            }

            // Unlike the language flags, every wizard flag is assigned in both branches, so each
            // scan overwrites it. Extended safety needs mgm.bin under both the
            // S110_EXTENDED_SAFETY and SINAMICS_EXTENDED_SAFETY wizard folders; only one of them
            // gives false.
            if (File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.S110_EXTENDED_SAFETY + "/mgm.bin")) && File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.SINAMICS_EXTENDED_SAFETY + "/mgm.bin")))
            {
                Globals.CURRENTIOP.extendedSafety = true;
            }
            else
            {
                Globals.CURRENTIOP.extendedSafety = false;
            }

            // Open loop needs all three files, for compressor, fan and pump. Example: fan and pump
            // present but compressor missing gives false.
            if (File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.OPEN_LOOP_COMPRESSOR + "/mgm.bin")) && File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.OPEN_LOOP_FAN + "/mgm.bin")) && File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.OPEN_LOOP_PUMP + "/mgm.bin")))
            {
                Globals.CURRENTIOP.openLoop = true;
            }
            else
            {
                Globals.CURRENTIOP.openLoop = false;
            }

            // Closed loop needs all six mgm.bin files: three closed-loop and three fixed
            // closed-loop. The && operators short-circuit, so probing stops at the first missing
            // file.
            if (File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.CLOSED_LOOP_COMPRESSOR + "/mgm.bin")) &&
                File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.CLOSED_LOOP_FAN + "/mgm.bin")) &&
                File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.CLOSED_LOOP_PUMP + "/mgm.bin")) &&
                File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.FIXED_CLOSED_LOOP_COMPRESSOR + "/mgm.bin")) &&
                File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.FIXED_CLOSED_LOOP_FAN + "/mgm.bin")) &&
                File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.FIXED_CLOSED_LOOP_PUMP + "/mgm.bin")))
            {
                Globals.CURRENTIOP.closedLoop = true;
            }
            else
            {
                Globals.CURRENTIOP.closedLoop = false;
            }

            // Roller conveyor depends on a single mgm.bin file in its wizard folder.
            if (File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.ROLLER_CONVEYOR + "/mgm.bin")))
            {
                Globals.CURRENTIOP.rollerConveyor = true;
            }
            else
            {
                Globals.CURRENTIOP.rollerConveyor = false;
            }

            // Staging needs both the PID fan staging and PID pump staging files. Either one alone
            // gives false.
            if (File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.PID_FAN_STAGING + "/mgm.bin")) && File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.PID_PUMP_STAGING + "/mgm.bin")))
            {
                Globals.CURRENTIOP.staging = true;
            }
            else
            {
                Globals.CURRENTIOP.staging = false;
            }

            // Boost, like roller conveyor, depends on one file.
            if (File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.BOOST + "/mgm.bin")))
            {
                Globals.CURRENTIOP.boost = true;
            }
            else
            {
                Globals.CURRENTIOP.boost = false;
            }

            // The pid flag checks only WIZARDS.PID and is independent of the staging check above,
            // even though that check also uses PID folders.
            if (File.Exists(Path.Combine(connectedMass, @"efs/wizards/" + WIZARDS.PID + "/mgm.bin")))
            {
                Globals.CURRENTIOP.pid = true;
            }
            else
            {
                Globals.CURRENTIOP.pid = false;
            }

            // The cache is marked valid only after every flag has been written, so
            // SelectiveCheckboxEnabler sees a complete state on later calls. Nothing in this
            // method clears the flag again.
            Globals.CURRENT_IOP_STATE_VALID = true;
            // Returns Globals.CURRENTIOP itself, the same value that SelectiveCheckboxEnabler
            // reads directly when the cache is already valid.
            return Globals.CURRENTIOP;
        }
    }
}
