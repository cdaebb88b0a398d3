-- SyvoRio MariaDB schema.
-- Part 1: tables of the generated row classes (SyvoRio/Models/Data/*Row*.cs).
-- Part 2: tables and views named only by hand-written SQL.

CREATE TABLE `all_dates` (
  `date` DATETIME NOT NULL,
  `date_end` DATETIME NULL,
  `date_start` DATETIME NULL,
  PRIMARY KEY (`date`)
);
-- Every day from 2000 to 2099 (the SEQUENCE engine's seq_ tables); every minute of a day below.
INSERT INTO `all_dates` (`date`) SELECT DATE('2000-01-01') + INTERVAL `seq` DAY FROM `seq_0_to_36524`;

CREATE TABLE `allergie` (
  `bc_id` INT NULL,
  `description` VARCHAR(50) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `allergie_personne` (
  `allergie_id` INT NULL,
  `epipen` TINYINT(1) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `note` TEXT NULL,
  `personne_id` VARCHAR(255) NULL,
  `severite_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `anciennete_horairecode` (
  `date_debut` DATETIME NULL,
  `date_fin` DATETIME NULL,
  `horairecode_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `syndicat_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `appel_raison` (
  `bc_id` INT NULL,
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `appel_remplacement` (
  `appel_raison_id` INT NULL,
  `date` DATETIME NULL,
  `date_remplacement` DATETIME NULL,
  `debut_remplacement` DATETIME NULL,
  `fin_remplacement` DATETIME NULL,
  `horaire_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `note` VARCHAR(1000) NULL,
  `personne_id` VARCHAR(255) NULL,
  `personne_rempl_id` VARCHAR(255) NULL,
  `remplacement_id` INT NULL,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `base` (
  `bc_id` INT NULL,
  `code` VARCHAR(45) NULL,
  `description` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `bc_remote_access` (
  `acces` INT NULL,
  `acomba_facture` TINYINT(1) NULL,
  `acomba_ft` TINYINT(1) NULL,
  `acomba_repas` TINYINT(1) NOT NULL DEFAULT 0,
  `bc_id` INT NULL,
  `connection_string` VARCHAR(1000) NULL,
  `data` INT NULL,
  `database_name` VARCHAR(255) NULL,
  `data_step` INT NULL,
  `data_total` INT NULL,
  `enfantin_label_data` VARCHAR(255) NULL,
  `error_margin_presence` INT NULL,
  `frequence_scan_service` INT NULL,
  `frequence_synchro` INT NULL,
  `frequence_tableau_scan` INT NULL,
  `hosts_tableau` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `id_serveur` VARCHAR(255) NULL,
  `import_database_cfg_id` INT NULL,
  `ip_publique` VARCHAR(40) NULL,
  `last_synchro` DATETIME NULL,
  `machine_uuid` VARCHAR(255) NULL,
  `must_create_user` INT NULL,
  `note` MEDIUMTEXT NULL,
  `param_synchro` VARCHAR(255) NULL,
  `password` VARCHAR(255) NULL,
  `pause_data` INT NULL,
  `presence` INT NULL,
  `presence_change_delay` INT NULL,
  `server` VARCHAR(255) NULL,
  `service_debut` DATETIME NULL,
  `service_fin` DATETIME NULL,
  `start_presence` VARCHAR(255) NULL,
  `stop_presence` VARCHAR(255) NULL,
  `update_required` INT NULL,
  `update_updater_required` INT NULL,
  `user` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `bc_remote_access_database` (
  `active` TINYINT(1) NOT NULL DEFAULT 0,
  `bc_remote_access_id` INT NOT NULL DEFAULT 0,
  `force` TINYINT(1) NULL,
  `force_param` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_database_cfg_id` INT NOT NULL DEFAULT 0,
  `last_update` DATETIME NULL,
  `ordre` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `bc_remote_access_database_param` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_database_cfg_id` INT NULL,
  `name` VARCHAR(100) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `bc_remote_access_database_param_valeur` (
  `bc_remote_access_database_id` INT NOT NULL,
  `bc_remote_access_database_param_id` INT NOT NULL,
  `valeur` VARCHAR(500) NULL,
  PRIMARY KEY (`bc_remote_access_database_id`,`bc_remote_access_database_param_id`)
);

CREATE TABLE `bc_remote_access_pass` (
  `bc_id` INT NOT NULL DEFAULT 0,
  `bc_remote_access_id` INT NOT NULL DEFAULT 0,
  `date_last` DATETIME NULL,
  `date_next` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `bc_remote_access_synchro` (
  `bc_remote_access_database_id` INT NULL,
  `code` VARCHAR(45) NULL,
  `date_asked` DATETIME NULL,
  `date_done` DATETIME NULL,
  `enfant` VARCHAR(45) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `statut` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `bc_remote_access_version` (
  `bc_remote_access_id` INT NULL,
  `date_installation` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `version` VARCHAR(45) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `bc_switch` (
  `absence_sms_remplacement` TINYINT(1) NOT NULL DEFAULT 0,
  `assurance_manuelle` INT NOT NULL DEFAULT 0,
  `bc_id` INT NOT NULL,
  `copie_horaire_exception` INT NOT NULL DEFAULT 0,
  `filtre_presence_covid_19` TINYINT(1) NOT NULL DEFAULT 0,
  `import_test` INT NOT NULL DEFAULT 0,
  `is_presence_history_activated` TINYINT(1) NOT NULL DEFAULT 0,
  `legacy_presence_send` TINYINT(1) NOT NULL DEFAULT 0,
  `liste_rappel_calendrier` INT NOT NULL DEFAULT 0,
  `log_savechanges_activated` TINYINT(1) NOT NULL DEFAULT 0,
  `modif_contact` INT NOT NULL DEFAULT 0,
  `modif_contrat` INT NOT NULL DEFAULT 0,
  `modif_enfant` INT NOT NULL DEFAULT 0,
  `modif_horaire_abs_avance` INT NOT NULL DEFAULT 0,
  `old_contact_system` INT NOT NULL DEFAULT 0,
  `parent_in_cahier` TINYINT(1) NOT NULL DEFAULT 0,
  `rapport_occupation` INT NOT NULL DEFAULT 0,
  `send_presence_parallel` TINYINT(1) NOT NULL DEFAULT 0,
  `show_bureau_ft` TINYINT(1) NOT NULL DEFAULT 0,
  `show_presence_duration` TINYINT(1) NOT NULL DEFAULT 0,
  `sms` INT NULL,
  PRIMARY KEY (`bc_id`)
);

CREATE TABLE `bureau_coord` (
  `adresse` VARCHAR(255) NULL,
  `assiduite_id` VARCHAR(255) NULL,
  `association_id` INT NULL,
  `bc_assoc_id` INT NULL,
  `code_postal` VARCHAR(7) NULL,
  `connection_string` VARCHAR(1000) NULL,
  `contact_id` INT NULL,
  `CRM_KEY` VARCHAR(255) NULL,
  `database_name` VARCHAR(255) NULL,
  `date_visite` INT NULL,
  `frequence_synchro` INT NULL,
  `frequence_tableau_scan` INT NOT NULL DEFAULT 0,
  `hosts_tableau` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_computer` VARCHAR(255) NULL,
  `import_database_cfg_id` INT NULL,
  `indicatif1` VARCHAR(3) NULL,
  `ip` VARCHAR(255) NULL,
  `last_synchro` DATETIME NULL,
  `lattitude` VARCHAR(20) NULL,
  `longitude` VARCHAR(20) NULL,
  `mois_debut_visite` INT NULL,
  `nom` VARCHAR(200) NULL,
  `password` VARCHAR(255) NULL,
  `pays_id` INT NULL,
  `presence_allow_edit` INT NULL,
  `presence_change_delay` INT NOT NULL DEFAULT 0,
  `province_id` INT NULL DEFAULT 1,
  `public_key` VARCHAR(100) NULL DEFAULT '',
  `reclamation_id` VARCHAR(255) NULL,
  `refresh_affichage_presence` INT NULL DEFAULT 300,
  `schema_bd` VARCHAR(100) NULL,
  `server` VARCHAR(255) NULL,
  `synchro_trace` INT NULL,
  `tel1part1` VARCHAR(3) NULL,
  `tel1part2` VARCHAR(4) NULL,
  `Test` INT NULL,
  `type` INT NULL,
  `user` VARCHAR(255) NULL,
  `ville` VARCHAR(255) NULL,
  `ville_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `candidature` (
  `actuallyOfferService` TINYINT(1) NOT NULL DEFAULT 0,
  `address` VARCHAR(100) NULL,
  `addressIp` VARCHAR(20) NULL,
  `bc_id` INT NOT NULL DEFAULT 0,
  `birthday` DATETIME NULL,
  `classAService` TINYINT(1) NULL,
  `classBService` TINYINT(1) NULL,
  `classCService` TINYINT(1) NULL,
  `dateCandidature` DATETIME NULL,
  `desiredChilds` INT NULL,
  `desiredDate` DATETIME NULL,
  `eMail` VARCHAR(255) NULL,
  `empechement` DATETIME NULL,
  `firstName` VARCHAR(50) NULL,
  `friday` TINYINT(1) NOT NULL DEFAULT 0,
  `fridayEndTime` DATETIME NULL,
  `fridayStartTime` DATETIME NULL,
  `fumeur` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `langue_id` INT NULL,
  `lastName` VARCHAR(50) NULL,
  `milieu_type` INT NULL,
  `monday` TINYINT(1) NOT NULL DEFAULT 0,
  `mondayEndTime` DATETIME NULL,
  `mondayStartTime` DATETIME NULL,
  `note` TEXT NULL,
  `noteAdmin` TEXT NULL,
  `numberOfChildsAtHome` INT NULL,
  `pcr` TINYINT(1) NULL,
  `phoneHome` VARCHAR(10) NULL,
  `phoneMobile` VARCHAR(10) NULL,
  `postalCode` VARCHAR(6) NULL,
  `saturday` TINYINT(1) NOT NULL DEFAULT 0,
  `saturdayEndTime` DATETIME NULL,
  `saturdayStartTime` DATETIME NULL,
  `secourisme` DATETIME NULL,
  `secteur` VARCHAR(100) NULL,
  `statut` INT NOT NULL DEFAULT 0,
  `sunday` TINYINT(1) NOT NULL DEFAULT 0,
  `sundayEndTime` DATETIME NULL,
  `sundayStartTime` DATETIME NULL,
  `thursday` TINYINT(1) NOT NULL DEFAULT 0,
  `thursdayEndTime` DATETIME NULL,
  `thursdayStartTime` DATETIME NULL,
  `town` VARCHAR(100) NULL,
  `tuesday` TINYINT(1) NOT NULL DEFAULT 0,
  `tuesdayEndTime` DATETIME NULL,
  `tuesdayStartTime` DATETIME NULL,
  `wednesday` TINYINT(1) NOT NULL DEFAULT 0,
  `wednesdayEndTime` DATETIME NULL,
  `wednesdayStartTime` DATETIME NULL,
  `why` TEXT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `client_document` (
  `bc_id` INT NOT NULL,
  `document_id` VARCHAR(255) NOT NULL,
  `visibility` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`bc_id`,`document_id`)
);

CREATE TABLE `communication` (
  `date` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `titre` VARCHAR(255) NULL,
  `type` VARCHAR(45) NULL,
  `url` VARCHAR(1000) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `contrat` (
  `annexe_a` TINYINT(1) NOT NULL DEFAULT 0,
  `annexe_b` TINYINT(1) NOT NULL DEFAULT 0,
  `annexe_c` TINYINT(1) NOT NULL DEFAULT 0,
  `annexe_d` TINYINT(1) NOT NULL DEFAULT 0,
  `autre_horaire` VARCHAR(100) NULL,
  `bc_id` INT NULL,
  `calendrier_semaine_debut_id` INT NULL,
  `calendrier_semaine_fin_id` INT NULL,
  `clsc` TINYINT(1) NOT NULL DEFAULT 0,
  `code_age` VARCHAR(10) NULL,
  `csg_manuel` TINYINT(1) NOT NULL DEFAULT 0,
  `csg_statut` INT NOT NULL DEFAULT 0,
  `date_debut` DATETIME NULL,
  `date_fin` DATETIME NULL,
  `date_modif_csg` DATETIME NULL,
  `date_premier_versement` DATETIME NULL,
  `date_resiliation` DATETIME NULL,
  `debut_dimanche` DATETIME NULL,
  `debut_jeudi` DATETIME NULL,
  `debut_lundi` DATETIME NULL,
  `debut_mardi` DATETIME NULL,
  `debut_mercredi` DATETIME NULL,
  `debut_samedi` DATETIME NULL,
  `debut_vendredi` DATETIME NULL,
  `document_regie_interne` TINYINT(1) NULL,
  `ecp` TINYINT(1) NOT NULL DEFAULT 0,
  `exemption_paiement_base` TINYINT(1) NOT NULL DEFAULT 0,
  `fin_dimanche` DATETIME NULL,
  `fin_jeudi` DATETIME NULL,
  `fin_lundi` DATETIME NULL,
  `fin_mardi` DATETIME NULL,
  `fin_mercredi` DATETIME NULL,
  `fin_samedi` DATETIME NULL,
  `fin_vendredi` DATETIME NULL,
  `handicape` TINYINT(1) NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `id_csg` INT NULL,
  `import_key` VARCHAR(255) NULL,
  `imp_montant_annuel` DECIMAL(12,2) NULL,
  `imp_montant_semaine` DECIMAL(12,2) NULL,
  `imp_nb_presence` INT NULL,
  `installation_id` INT NULL,
  `mesure_transitoire` TINYINT(1) NOT NULL DEFAULT 0,
  `mf_id` VARCHAR(255) NULL,
  `modalite_paiement` INT NULL,
  `mode_paiement` INT NULL,
  `nombre_pages` INT NULL,
  `note` VARCHAR(1000) NULL,
  `note_horaire` VARCHAR(1000) NULL,
  `parent_autre_id` VARCHAR(255) NULL,
  `parent_id` VARCHAR(255) NULL,
  `pcr` TINYINT(1) NOT NULL DEFAULT 0,
  `periodicite` INT NOT NULL DEFAULT 0,
  `personne_id` VARCHAR(255) NULL,
  `place_remplacant` TINYINT(1) NULL,
  `plage` VARCHAR(1) NULL,
  `plus_20_jours` TINYINT NULL,
  `poupon` TINYINT(1) NOT NULL DEFAULT 0,
  `precision_frequentation` VARCHAR(100) NULL,
  `remplacant` TINYINT(1) NOT NULL DEFAULT 0,
  `scolaire` TINYINT(1) NOT NULL DEFAULT 0,
  `use_calendar` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `contrat_detail` (
  `bc_id` INT NULL,
  `contrat_id` INT NULL,
  `debut_dimanche` DATETIME NULL,
  `debut_jeudi` DATETIME NULL,
  `debut_lundi` DATETIME NULL,
  `debut_mardi` DATETIME NULL,
  `debut_mercredi` DATETIME NULL,
  `debut_samedi` DATETIME NULL,
  `debut_vendredi` DATETIME NULL,
  `dimanche` INT NULL,
  `dimanche_ecp` DECIMAL(12,2) NULL,
  `dimanche_type` INT NOT NULL DEFAULT 0,
  `fin_dimanche` DATETIME NULL,
  `fin_jeudi` DATETIME NULL,
  `fin_lundi` DATETIME NULL,
  `fin_mardi` DATETIME NULL,
  `fin_mercredi` DATETIME NULL,
  `fin_samedi` DATETIME NULL,
  `fin_vendredi` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  `installation_id` INT NULL,
  `jeudi` INT NULL,
  `jeudi_ecp` DECIMAL(12,2) NULL,
  `jeudi_type` INT NOT NULL DEFAULT 0,
  `lundi` INT NULL,
  `lundi_ecp` DECIMAL(12,2) NULL,
  `lundi_type` INT NOT NULL DEFAULT 0,
  `mardi` INT NULL,
  `mardi_ecp` DECIMAL(12,2) NULL,
  `mardi_type` INT NOT NULL DEFAULT 0,
  `mercredi` INT NULL,
  `mercredi_ecp` DECIMAL(12,2) NULL,
  `mercredi_type` INT NOT NULL DEFAULT 0,
  `mf_id` VARCHAR(255) NULL,
  `note` VARCHAR(1000) NULL,
  `periode1_dimanche` VARCHAR(10) NULL,
  `periode1_jeudi` VARCHAR(10) NULL,
  `periode1_lundi` VARCHAR(10) NULL,
  `periode1_mardi` VARCHAR(10) NULL,
  `periode1_mercredi` VARCHAR(10) NULL,
  `periode1_samedi` VARCHAR(10) NULL,
  `periode1_vendredi` VARCHAR(10) NULL,
  `periode2_dimanche` VARCHAR(10) NULL,
  `periode2_jeudi` VARCHAR(10) NULL,
  `periode2_lundi` VARCHAR(10) NULL,
  `periode2_mardi` VARCHAR(10) NULL,
  `periode2_mercredi` VARCHAR(10) NULL,
  `periode2_samedi` VARCHAR(10) NULL,
  `periode2_vendredi` VARCHAR(10) NULL,
  `samedi` INT NULL,
  `samedi_ecp` DECIMAL(12,2) NULL,
  `samedi_type` INT NOT NULL DEFAULT 0,
  `semaine` INT NULL,
  `service_id` INT NULL,
  `vendredi` INT NULL,
  `vendredi_ecp` DECIMAL(12,2) NULL,
  `vendredi_type` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `contrat_detail_semaine` (
  `contrat_detail_id` INT NULL,
  `dimanche` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `jeudi` INT NULL,
  `lundi` INT NULL,
  `mardi` INT NULL,
  `mercredi` INT NULL,
  `personne_id` VARCHAR(255) NULL,
  `samedi` INT NULL,
  `semaine` INT NULL,
  `vendredi` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `contrat_parent` (
  `contrat_id` INT NOT NULL,
  `pct` DECIMAL(12,2) NOT NULL DEFAULT 0,
  `personne_id` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`contrat_id`,`personne_id`)
);

CREATE TABLE `covid_questionnaire` (
  `attente_test` TINYINT(1) NOT NULL DEFAULT 0,
  `bc_id` INT NOT NULL DEFAULT 0,
  `date` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `id` INT NOT NULL AUTO_INCREMENT,
  `lettre_sante_publique` TINYINT(1) NOT NULL DEFAULT 0,
  `medicament_temperature` TINYINT(1) NOT NULL DEFAULT 0,
  `personne_formulaire_id` VARCHAR(255) NULL,
  `personne_id` VARCHAR(255) NOT NULL DEFAULT '',
  `question_1` TINYINT(1) NOT NULL DEFAULT 0,
  `question_10` TINYINT(1) NOT NULL DEFAULT 0,
  `question_2` TINYINT(1) NOT NULL DEFAULT 0,
  `question_3` TINYINT(1) NOT NULL DEFAULT 0,
  `question_4` TINYINT(1) NOT NULL DEFAULT 0,
  `question_5` TINYINT(1) NOT NULL DEFAULT 0,
  `question_6` TINYINT(1) NOT NULL DEFAULT 0,
  `question_7` TINYINT(1) NOT NULL DEFAULT 0,
  `question_8` TINYINT(1) NOT NULL DEFAULT 0,
  `question_9` TINYINT(1) NOT NULL DEFAULT 0,
  `symptome` TINYINT(1) NOT NULL DEFAULT 0,
  `temperature` TINYINT(1) NOT NULL DEFAULT 0,
  `test_positif` TINYINT(1) NOT NULL DEFAULT 0,
  `voyage` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `covid_questionnaire_alerte` (
  `alerte_courriel` TINYINT(1) NOT NULL DEFAULT 0,
  `bc_id` INT NOT NULL DEFAULT 0,
  `dimanche` INT NOT NULL DEFAULT 0,
  `form_guid` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `jeudi` INT NOT NULL DEFAULT 0,
  `lundi` INT NOT NULL DEFAULT 0,
  `mardi` INT NOT NULL DEFAULT 0,
  `mercredi` INT NOT NULL DEFAULT 0,
  `personne_id` VARCHAR(255) NOT NULL DEFAULT '',
  `samedi` INT NOT NULL DEFAULT 0,
  `vendredi` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `covid_questionnaire_question` (
  `column_title` VARCHAR(255) NULL,
  `id` VARCHAR(50) NOT NULL,
  `question_employe_en` VARCHAR(1000) NULL,
  `question_employe_fr` VARCHAR(1000) NULL,
  `question_parent_en` VARCHAR(1000) NULL,
  `question_parent_fr` VARCHAR(1000) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `critere_recherche` (
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `critere_recherche_user` (
  `critere_recherche_id` INT NOT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `statut` INT NULL,
  PRIMARY KEY (`critere_recherche_id`,`personne_id`)
);

CREATE TABLE `destinataire` (
  `date` DATETIME NULL,
  `date_read` DATETIME NULL,
  `direct_email` VARCHAR(100) NULL,
  `email_id` VARCHAR(64) NOT NULL DEFAULT '',
  `header_id` VARCHAR(36) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `personne_id` VARCHAR(100) NOT NULL DEFAULT '',
  `statut` INT NOT NULL DEFAULT 0,
  `message_final` TEXT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `diplome` (
  `bc_id` INT NULL,
  `description` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `dispo` (
  `debut` DATETIME NULL,
  `description` VARCHAR(4000) NULL,
  `end_time` DATETIME NULL,
  `fin` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `personne_id` VARCHAR(255) NULL,
  `start_time` DATETIME NULL,
  `type` INT NULL,
  `urgence` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `dispo_long_terme` (
  `bc_id` INT NULL,
  `debut` DATETIME NULL,
  `dimanche` TINYINT(1) NULL,
  `fin` DATETIME NULL,
  `heure_debut` DATETIME NULL,
  `heure_debut_dim` DATETIME NULL,
  `heure_debut_jeu` DATETIME NULL,
  `heure_debut_lun` DATETIME NULL,
  `heure_debut_mar` DATETIME NULL,
  `heure_debut_mer` DATETIME NULL,
  `heure_debut_sam` DATETIME NULL,
  `heure_debut_ven` DATETIME NULL,
  `heure_fin` DATETIME NULL,
  `heure_fin_dim` DATETIME NULL,
  `heure_fin_jeu` DATETIME NULL,
  `heure_fin_lun` DATETIME NULL,
  `heure_fin_mar` DATETIME NULL,
  `heure_fin_mer` DATETIME NULL,
  `heure_fin_sam` DATETIME NULL,
  `heure_fin_ven` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  `jeudi` TINYINT(1) NULL,
  `lundi` TINYINT(1) NULL,
  `mardi` TINYINT(1) NULL,
  `mercredi` TINYINT(1) NULL,
  `note` VARCHAR(500) NULL,
  `personne_id` VARCHAR(255) NULL,
  `raison_dispo_id` INT NULL,
  `samedi` TINYINT(1) NULL,
  `vendredi` TINYINT(1) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `documentation` (
  `bc_id` INT NULL,
  `date` DATETIME NULL,
  `id` VARCHAR(255) NOT NULL,
  `mot_cle` VARCHAR(1000) NULL,
  `note` INT NULL,
  `personne_id` VARCHAR(255) NULL,
  `titre` VARCHAR(1000) NULL,
  `type` INT NULL,
  `url` VARCHAR(1000) NULL,
  `visibility` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `documentation_classement` (
  `classement` INT NULL,
  `documentation_id` VARCHAR(255) NOT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`documentation_id`,`personne_id`)
);

CREATE TABLE `documentation_document` (
  `documentation_id` VARCHAR(255) NOT NULL,
  `document_id` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`documentation_id`,`document_id`)
);

CREATE TABLE `documentation_texte` (
  `documentation_id` VARCHAR(255) NOT NULL,
  `texte` TEXT NULL,
  PRIMARY KEY (`documentation_id`)
);

CREATE TABLE `documents` (
  `bc_id` VARCHAR(255) NULL,
  `categorie_id` INT NULL,
  `date` DATETIME NULL,
  `description` VARCHAR(1000) NULL,
  `file_name` VARCHAR(255) NULL,
  `id` VARCHAR(255) NOT NULL,
  `id_rsg_assurance` INT NULL,
  `mf_id` VARCHAR(255) NULL,
  `personne_id` VARCHAR(255) NULL,
  `size` VARCHAR(25) NULL,
  `suivi_id` VARCHAR(255) NULL,
  `type` VARCHAR(25) NULL,
  `usager_id` VARCHAR(255) NULL,
  `file` LONGBLOB NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `domainevaleur` (
  `bc_id` INT NULL,
  `color` VARCHAR(20) NULL,
  `description` VARCHAR(200) NOT NULL DEFAULT '',
  `domaine` INT NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `educatrice` (
  `bc_id` INT NULL,
  `date_depart` DATETIME NULL,
  `date_reembauche` DATETIME NULL,
  `dernier_changement_echelon` DATETIME NULL,
  `dimanche` INT NULL,
  `dimanche_debut` DATETIME NULL,
  `dimanche_fin` DATETIME NULL,
  `echelon` VARCHAR(20) NULL,
  `horaire_debut` DATETIME NULL,
  `horaire_fin` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `jeudi` INT NULL,
  `jeudi_debut` DATETIME NULL,
  `jeudi_fin` DATETIME NULL,
  `liste_rappel` INT NULL,
  `lundi` INT NULL,
  `lundi_debut` DATETIME NULL,
  `lundi_fin` DATETIME NULL,
  `mapaq` INT NULL,
  `mardi` INT NULL,
  `mardi_debut` DATETIME NULL,
  `mardi_fin` DATETIME NULL,
  `mercredi` INT NULL,
  `mercredi_debut` DATETIME NULL,
  `mercredi_fin` DATETIME NULL,
  `note_dispo` VARCHAR(500) NULL,
  `ordre_horaire` INT NULL,
  `personne_id` VARCHAR(255) NULL,
  `probation_complete` TINYINT(1) NULL,
  `qualifie` INT NULL,
  `raison_depart` INT NULL,
  `repas_debut` DATETIME NULL,
  `repas_fin` DATETIME NULL,
  `samedi` INT NULL,
  `samedi_debut` DATETIME NULL,
  `samedi_fin` DATETIME NULL,
  `statut_emploi` INT NULL,
  `taux_horaire` DECIMAL(12,2) NULL,
  `urgence` INT NULL,
  `urgence_seulement` INT NULL,
  `vendredi` INT NULL,
  `vendredi_debut` DATETIME NULL,
  `vendredi_fin` DATETIME NULL,
  `voiture` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `educatrice_anciennete` (
  `cumul` DECIMAL(12,2) NULL,
  `date_cumul` DATETIME NULL,
  `fonction_id` INT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `syndicat_id` INT NOT NULL,
  PRIMARY KEY (`personne_id`,`syndicat_id`)
);

CREATE TABLE `educatrice_diplome` (
  `date` DATETIME NULL,
  `diplome_id` INT NOT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `statut` INT NULL,
  PRIMARY KEY (`diplome_id`,`personne_id`)
);

CREATE TABLE `educatrice_entite` (
  `entite_id` INT NOT NULL,
  `import_key` VARCHAR(255) NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`entite_id`,`personne_id`)
);

CREATE TABLE `educatrice_fonction` (
  `date_evaluation` DATETIME NULL,
  `dernier_changement_echelon` DATETIME NULL,
  `echelon` INT NULL,
  `fonction_id` INT NOT NULL,
  `heure_experience` DECIMAL(12,2) NULL,
  `mapaq` INT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `probation_complete` TINYINT(1) NULL,
  `qualifie` INT NULL,
  `rappel` INT NULL,
  `statut_emploi_id` INT NULL,
  `taux_facturation_id` INT NULL,
  `taux_horaire` DECIMAL(12,2) NULL,
  PRIMARY KEY (`fonction_id`,`personne_id`)
);

CREATE TABLE `educatrice_groupe_age` (
  `groupe_age_id` INT NOT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`groupe_age_id`,`personne_id`)
);

CREATE TABLE `educatrice_installation` (
  `demande_conge` TINYINT(1) NOT NULL DEFAULT 0,
  `installation_id` INT NOT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`installation_id`,`personne_id`)
);

CREATE TABLE `educatrice_puce` (
  `description` VARCHAR(45) NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `puce_id` VARCHAR(20) NOT NULL,
  PRIMARY KEY (`personne_id`,`puce_id`)
);

CREATE TABLE `educatrice_region` (
  `personne_id` VARCHAR(255) NOT NULL,
  `region_id` INT NOT NULL,
  PRIMARY KEY (`personne_id`,`region_id`)
);

CREATE TABLE `educatrice_tache` (
  `personne_id` VARCHAR(255) NOT NULL,
  `tache_id` INT NOT NULL,
  PRIMARY KEY (`personne_id`,`tache_id`)
);

CREATE TABLE `email` (
  `abonnement` TINYINT(1) NULL,
  `bc_id` INT NULL,
  `date` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `emailcol` VARCHAR(45) NULL,
  `from_name` VARCHAR(255) NULL,
  `hide_connect` TINYINT(1) NULL,
  `hide_unsubscribe` INT NOT NULL DEFAULT 0,
  `id` VARCHAR(64) NOT NULL,
  `message` MEDIUMTEXT NULL,
  `reply_to` VARCHAR(255) NULL,
  `sender_key` VARCHAR(100) NULL,
  `statut` INT NULL,
  `sujet` VARCHAR(255) NULL,
  `support` INT NULL,
  `type_envoi` INT NULL,
  `expediteur_id` VARCHAR(64) NULL,
  `personne_id` VARCHAR(64) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `email_abonnement` (
  `bc_id` INT NULL,
  `courriel` VARCHAR(255) NULL,
  `database` VARCHAR(100) NULL,
  `date_annulation` DATETIME NULL,
  `debut` DATETIME NULL,
  `email_id` INT NULL,
  `fin` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `key` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `email_document` (
  `attachment_type` INT NULL,
  `document_id` VARCHAR(100) NOT NULL,
  `email_id` INT NOT NULL,
  PRIMARY KEY (`document_id`,`email_id`)
);

CREATE TABLE `email_template` (
  `bc_id` INT NULL,
  `description` TEXT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `template` LONGTEXT NULL,
  `type` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `enfant` (
  `bc_id` INT NULL,
  `cpe` INT NULL,
  `csg_statut` INT NOT NULL DEFAULT 0,
  `date_debut_mesure_trans` DATETIME NULL,
  `date_fin_mesure_trans` DATETIME NULL,
  `date_inscription` DATETIME NULL,
  `date_tranche_0_17` DATETIME NULL,
  `date_tranche_18_19` DATETIME NULL,
  `date_tranche_scolaire` DATETIME NULL,
  `expiration_ass_maladie` VARCHAR(10) NULL,
  `groupe_age_id` INT NULL,
  `heure_arrivee_manuel` INT NOT NULL DEFAULT 0,
  `heure_arrivee_prevue` DATETIME NULL,
  `icsge_necsg` VARCHAR(8) NULL,
  `icsge_nirec` VARCHAR(13) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `id_csg` INT NULL,
  `nee_hors_quebec` INT NOT NULL DEFAULT 0,
  `note` TEXT NULL,
  `no_ass_maladie` VARCHAR(20) NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`id`,`personne_id`)
);

CREATE TABLE `entite` (
  `bc_id` INT NULL,
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `evenement_acces` (
  `action` INT NOT NULL DEFAULT 0,
  `date` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `error` INT NOT NULL DEFAULT 0,
  `event` INT NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `input` INT NOT NULL DEFAULT 0,
  `puce_id` VARCHAR(20) NOT NULL DEFAULT '',
  `tableau_id` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `facturation` (
  `bc_id` INT NULL,
  `date` DATETIME NULL,
  `date_creation` DATETIME NULL,
  `date_modification` DATETIME NULL,
  `facturation_periode_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `installation_id` INT NULL,
  `note` VARCHAR(2000) NULL,
  `note2` VARCHAR(200) NULL,
  `no_facture` VARCHAR(40) NULL,
  `personne_creation_id` VARCHAR(255) NULL,
  `personne_modification_id` VARCHAR(255) NULL,
  `remplacement_id` INT NULL,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `facturation_detail` (
  `date` DATETIME NULL,
  `debut` DATETIME NULL,
  `description` VARCHAR(4000) NULL,
  `description2` VARCHAR(200) NULL,
  `facturation_id` INT NULL,
  `fin` DATETIME NULL,
  `fonction_id` INT NULL,
  `frais_id` INT NULL,
  `groupe_age_id` INT NULL,
  `horairecode_id` INT NULL,
  `horaire_frais_id` INT NULL,
  `horaire_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `personne_id` VARCHAR(255) NULL,
  `remplacement_frais` INT NULL,
  `remplacement_id` INT NULL,
  `statut` INT NULL,
  `tache_id` INT NULL,
  `taux` DECIMAL(12,2) NULL,
  `valeur` DECIMAL(12,2) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `facturation_periode` (
  `bc_id` INT NULL,
  `date_debut` DATETIME NULL,
  `date_facturation` DATETIME NULL,
  `date_fin` DATETIME NULL,
  `description` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `ferie` (
  `bc_id` INT NULL,
  `date_ferie` DATETIME NULL,
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `field_security` (
  `field_name` VARCHAR(100) NULL,
  `field_security_profile_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `mode` INT NULL,
  `table_name` VARCHAR(100) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `field_security_bc` (
  `bc_id` INT NOT NULL,
  `field_security_profile_id` INT NOT NULL,
  PRIMARY KEY (`bc_id`,`field_security_profile_id`)
);

CREATE TABLE `field_security_profile` (
  `description` VARCHAR(45) NULL,
  `id` INT NOT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `frais` (
  `bc_id` INT NULL,
  `code_facturation` VARCHAR(45) NULL,
  `code_paie` VARCHAR(45) NULL,
  `defaut_cpe` TINYINT(1) NULL,
  `defaut_horaire` TINYINT(1) NULL,
  `defaut_remplacement` TINYINT(1) NULL,
  `defaut_valeur` DECIMAL(12,2) NULL,
  `demande_web` INT NULL,
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `rapport_web` TINYINT(1) NULL,
  `taux_paie` DECIMAL(12,2) NULL,
  `taxable` TINYINT(1) NULL,
  `type` INT NULL,
  `valeur_facturation` DECIMAL(12,2) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `groupe_age` (
  `age_max` INT NULL,
  `age_min` INT NULL,
  `bc_id` INT NULL,
  `description` VARCHAR(50) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  `ratio` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `groupe_contact` (
  `bc_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `nom` VARCHAR(100) NULL,
  `personne_id` VARCHAR(100) NULL,
  `status` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `heure_ouverture` (
  `bc_id` INT NULL,
  `collation_am_dimanche` DATETIME NULL,
  `collation_am_jeudi` DATETIME NULL,
  `collation_am_lundi` DATETIME NULL,
  `collation_am_mardi` DATETIME NULL,
  `collation_am_mercredi` DATETIME NULL,
  `collation_am_samedi` DATETIME NULL,
  `collation_am_vendredi` DATETIME NULL,
  `collation_pm_dimanche` DATETIME NULL,
  `collation_pm_jeudi` DATETIME NULL,
  `collation_pm_lundi` DATETIME NULL,
  `collation_pm_mardi` DATETIME NULL,
  `collation_pm_mercredi` DATETIME NULL,
  `collation_pm_samedi` DATETIME NULL,
  `collation_pm_vendredi` DATETIME NULL,
  `dejeuner_dimanche` DATETIME NULL,
  `dejeuner_jeudi` DATETIME NULL,
  `dejeuner_lundi` DATETIME NULL,
  `dejeuner_mardi` DATETIME NULL,
  `dejeuner_mercredi` DATETIME NULL,
  `dejeuner_samedi` DATETIME NULL,
  `dejeuner_vendredi` DATETIME NULL,
  `dimanche_debut` DATETIME NULL,
  `dimanche_fin` DATETIME NULL,
  `diner_dimanche` DATETIME NULL,
  `diner_jeudi` DATETIME NULL,
  `diner_lundi` DATETIME NULL,
  `diner_mardi` DATETIME NULL,
  `diner_mercredi` DATETIME NULL,
  `diner_samedi` DATETIME NULL,
  `diner_vendredi` DATETIME NULL,
  `id` VARCHAR(36) NOT NULL,
  `jeudi_debut` DATETIME NULL,
  `jeudi_fin` DATETIME NULL,
  `lundi_debut` DATETIME NULL,
  `lundi_fin` DATETIME NULL,
  `mardi_debut` DATETIME NULL,
  `mardi_fin` DATETIME NULL,
  `mercredi_debut` DATETIME NULL,
  `mercredi_fin` DATETIME NULL,
  `mf_id` VARCHAR(255) NULL,
  `samedi_debut` DATETIME NULL,
  `samedi_fin` DATETIME NULL,
  `souper_dimanche` DATETIME NULL,
  `souper_jeudi` DATETIME NULL,
  `souper_lundi` DATETIME NULL,
  `souper_mardi` DATETIME NULL,
  `souper_mercredi` DATETIME NULL,
  `souper_samedi` DATETIME NULL,
  `souper_vendredi` DATETIME NULL,
  `type` INT NULL,
  `vendredi_debut` DATETIME NULL,
  `vendredi_fin` DATETIME NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire` (
  `ajustement` DECIMAL(12,2) NULL,
  `ajustement_employe` DECIMAL(12,2) NULL,
  `approuve_cpe` INT NULL,
  `approuve_employe` INT NULL,
  `bc_id` INT NULL,
  `debut` DATETIME NULL,
  `debut_reel` DATETIME NULL,
  `debut_repas` DATETIME NULL,
  `description` VARCHAR(4000) NULL,
  `end_time` DATETIME NULL,
  `fin` DATETIME NULL,
  `fin_reel` DATETIME NULL,
  `fin_repas` DATETIME NULL,
  `fonction_id` INT NULL,
  `frais1_cpe` TINYINT(1) NULL,
  `frais1_employe` TINYINT(1) NULL,
  `horairecode_exc_id` INT NULL,
  `horairecode_id` INT NULL,
  `horairecode_prec_id` INT NULL,
  `horaire_base_id` INT NULL,
  `horaire_base_lie_id` INT NULL,
  `horaire_employe_id` INT NULL,
  `horaire_employe_rempl_id` INT NULL,
  `horaire_id` INT NULL,
  `horaire_periode_id` INT NULL,
  `horaire_rempl_id` INT NULL,
  `horaire_tache_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `installation_id` INT NULL,
  `mf_id` VARCHAR(100) NULL,
  `mod` INT NULL,
  `note_cpe` VARCHAR(250) NULL,
  `note_employe` VARCHAR(250) NULL,
  `pause` DECIMAL(12,2) NULL,
  `pause_reel` DECIMAL(12,2) NULL,
  `pause_reel_time` DATETIME NULL,
  `personne_id` VARCHAR(100) NULL,
  `remplacement_id` INT NULL,
  `service_id` INT NULL,
  `start_time` DATETIME NULL,
  `statut_horaire` INT NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_base_employe` (
  `date_debut` DATETIME NULL,
  `date_fin` DATETIME NULL,
  `horairecode_id` INT NULL,
  `horaire_base_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `personne_id` VARCHAR(255) NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_base_modele` (
  `debut` DATETIME NULL,
  `fin` DATETIME NULL,
  `fonction_id` INT NULL,
  `horairecode_id` INT NULL,
  `horaire_base_id` INT NULL,
  `horaire_base_modele_copie_id` INT NULL,
  `horaire_base_modele_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `installation_id` INT NULL,
  `jour` INT NULL,
  `mf_id` VARCHAR(255) NULL,
  `pause_non_remu` DECIMAL(12,2) NULL,
  `personne_id` VARCHAR(255) NULL,
  `remplacant_id` VARCHAR(255) NULL,
  `semaine` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_base_tache` (
  `cycle_horaire` INT NULL,
  `debut` DATETIME NULL,
  `dimanche` TINYINT(1) NULL,
  `fin` DATETIME NULL,
  `horairecode_id` INT NULL,
  `horaire_base_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `jeudi` TINYINT(1) NULL,
  `lundi` TINYINT(1) NULL,
  `mardi` TINYINT(1) NULL,
  `mercredi` TINYINT(1) NULL,
  `remplacant_abs_id` VARCHAR(100) NULL,
  `remplacant_id` VARCHAR(100) NULL,
  `rotation` TINYINT(1) NULL,
  `samedi` TINYINT(1) NULL,
  `vendredi` TINYINT(1) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_employe` (
  `base_id` INT NULL,
  `date_debut` DATETIME NULL,
  `date_fin` DATETIME NULL,
  `horairecode_id` INT NULL,
  `horaire_employe_id` INT NULL,
  `horaire_periode_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `personne_id` VARCHAR(255) NULL,
  `remplacant_id` VARCHAR(255) NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_frais` (
  `description` VARCHAR(100) NULL,
  `frais_id` INT NOT NULL DEFAULT 0,
  `horaire_id` INT NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `statut_transfert` INT NOT NULL DEFAULT 0,
  `valeur` DECIMAL(12,2) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_installation` (
  `bc_id` INT NOT NULL DEFAULT 0,
  `debut` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `defaut_employe` TINYINT(1) NOT NULL DEFAULT 0,
  `defaut_parent` TINYINT(1) NOT NULL DEFAULT 0,
  `description` VARCHAR(100) NOT NULL DEFAULT '',
  `dimanche` TINYINT(1) NOT NULL DEFAULT 0,
  `fin` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `id` INT NOT NULL AUTO_INCREMENT,
  `installation_id` INT NOT NULL DEFAULT 0,
  `jeudi` TINYINT(1) NOT NULL DEFAULT 0,
  `lundi` TINYINT(1) NOT NULL DEFAULT 0,
  `mardi` TINYINT(1) NOT NULL DEFAULT 0,
  `mercredi` TINYINT(1) NOT NULL DEFAULT 0,
  `modified` DATETIME NULL,
  `samedi` TINYINT(1) NOT NULL DEFAULT 0,
  `tableau_id` INT NOT NULL DEFAULT 0,
  `vendredi` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_installation_puce` (
  `bc_id` INT NOT NULL DEFAULT 0,
  `horaire_installation_id` INT NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `puce_id` VARCHAR(20) NOT NULL DEFAULT '',
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_param` (
  `bc_id` INT NOT NULL,
  `debut_cycle` DATETIME NULL,
  `horaire_cycle` INT NULL,
  PRIMARY KEY (`bc_id`)
);

CREATE TABLE `horaire_periode` (
  `bc_id` INT NULL,
  `cycle_modele` INT NOT NULL DEFAULT 0,
  `date_debut` DATETIME NULL,
  `date_fin_periode` DATETIME NULL,
  `description` VARCHAR(100) NULL,
  `horairecode_modele_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `new_modele` TINYINT(1) NULL,
  `rotation_modele` TINYINT(1) NOT NULL DEFAULT 0,
  `rotation_weekend` TINYINT(1) NOT NULL DEFAULT 0,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_rotation` (
  `horaire_base_id` INT NULL,
  `horaire_base_lie_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_sondage` (
  `dateDebut` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `dateFin` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `debut_inscription` DATETIME NULL,
  `description` VARCHAR(255) NOT NULL DEFAULT '',
  `fin_inscription` DATETIME NULL,
  `horaire_periode_id` INT NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `statut` INT NOT NULL DEFAULT 0,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_sondage_reponse` (
  `date_reponse` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `horaire_sondage_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `note` VARCHAR(255) NULL,
  `parent_id` VARCHAR(255) NOT NULL DEFAULT '',
  `personne_id` VARCHAR(255) NOT NULL DEFAULT '',
  PRIMARY KEY (`id`)
);

CREATE TABLE `horaire_tache` (
  `debut` DATETIME NULL,
  `fin` DATETIME NULL,
  `horairecode_id` INT NULL,
  `horaire_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `horairecode` (
  `bc_id` INT NULL,
  `code` VARCHAR(45) NULL,
  `code_paie` VARCHAR(45) NULL,
  `color` VARCHAR(20) NULL,
  `defaut_presence` INT NULL,
  `demande_conge` TINYINT(1) NOT NULL DEFAULT 0,
  `description` VARCHAR(45) NULL,
  `dispo` TINYINT(1) NOT NULL DEFAULT 0,
  `font_color` VARCHAR(20) NULL,
  `horairecode_ft_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `paie_code_id` INT NULL,
  `paie_code_type_id` INT NULL,
  `remplace` INT NULL,
  `rempl_avantage` TINYINT(1) NOT NULL DEFAULT 0,
  `show_horaire` TINYINT(1) NOT NULL DEFAULT 0,
  `show_presence` TINYINT(1) NOT NULL DEFAULT 0,
  `tache_presence` INT NULL,
  `transfert_ft` TINYINT(1) NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `import_cache` (
  `bc_remote_access_id` INT NULL,
  `date` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_table_cfg_id` INT NULL,
  `key_value` VARCHAR(255) NULL,
  `sql_statement` VARCHAR(3000) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `import_corr_cfg` (
  `corr` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_field_cfg_id` INT NULL,
  `valeur` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `import_log` (
  `bc_id` INT NULL,
  `detail` VARCHAR(1000) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_date` DATETIME NULL,
  `key_value` VARCHAR(255) NULL,
  `sql_statement` VARCHAR(4000) NULL,
  `status` VARCHAR(45) NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `import_table_cfg` (
  `after_process` VARCHAR(500) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_database_cfg_id` INT NULL,
  `import_export` TINYINT(1) NULL,
  `import_procedure` VARCHAR(1000) NULL,
  `join_clause` VARCHAR(1000) NULL,
  `ordre` INT NULL,
  `table_name` VARCHAR(100) NULL,
  `table_name_imp` VARCHAR(100) NULL,
  `type_import` INT NULL,
  `where_clause` VARCHAR(2000) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `installation_contact` (
  `acces_web` INT NULL,
  `courriel` VARCHAR(255) NULL,
  `fonction` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `installation_id` INT NOT NULL DEFAULT 0,
  `nom` VARCHAR(50) NULL,
  `note` VARCHAR(255) NULL,
  `prenom` VARCHAR(50) NULL,
  `remplacement` INT NULL,
  `statut` INT NULL,
  `telephone1` VARCHAR(30) NULL,
  `telephone2` VARCHAR(30) NULL,
  `telephone3` VARCHAR(30) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `installation_educatrice` (
  `date_modif` DATETIME NULL,
  `installation_id` INT NOT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `type` INT NULL,
  PRIMARY KEY (`installation_id`,`personne_id`)
);

CREATE TABLE `installation_fonction` (
  `bc_id` INT NULL,
  `code_paie` VARCHAR(45) NULL,
  `fonction_id` INT NOT NULL,
  `installation_id` INT NOT NULL,
  PRIMARY KEY (`fonction_id`,`installation_id`)
);

CREATE TABLE `installation_frais` (
  `defaut_horaire` TINYINT(1) NULL,
  `defaut_remplacement` TINYINT(1) NULL,
  `description` VARCHAR(100) NULL,
  `frais_id` INT NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `installation_id` INT NOT NULL DEFAULT 0,
  `valeur` DECIMAL(12,2) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `installation_texte` (
  `installation_id` INT NOT NULL,
  `texte` TEXT NULL,
  PRIMARY KEY (`installation_id`)
);

CREATE TABLE `jira` (
  `bc_id` INT NULL,
  `case_closed` INT NULL,
  `composante` VARCHAR(255) NULL,
  `date` DATETIME NULL,
  `date_rappel` DATETIME NULL,
  `description` VARCHAR(2000) NULL,
  `email_user` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `jira` INT NULL,
  `jira_composante_id` INT NULL,
  `jira_id` VARCHAR(255) NULL,
  `jira_resolution` VARCHAR(2000) NULL,
  `niveau2` TINYINT(1) NULL,
  `note_interne` VARCHAR(2000) NULL,
  `personne_id` VARCHAR(255) NULL,
  `personne_support_id` VARCHAR(255) NULL,
  `priorite` INT NULL,
  `produit` VARCHAR(45) NULL,
  `public` TINYINT(1) NULL,
  `read` INT NULL,
  `resolution` VARCHAR(2000) NULL,
  `sprint_id` VARCHAR(45) NULL,
  `sprint_updated` INT NULL,
  `status` INT NULL,
  `sujet` VARCHAR(45) NULL,
  `timer` INT NULL,
  `timestamp` DATETIME NULL,
  `type_demande` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `jira_composante` (
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `produit` VARCHAR(45) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `jira_detail` (
  `a` VARCHAR(255) NULL,
  `date` DATETIME NULL,
  `de` VARCHAR(255) NULL,
  `email_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `jira_id` INT NULL,
  `message` TEXT NULL,
  `notified` INT NULL,
  `sujet` VARCHAR(255) NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `jira_document` (
  `document_id` VARCHAR(100) NOT NULL,
  `jira_id` INT NOT NULL,
  PRIMARY KEY (`document_id`,`jira_id`)
);

CREATE TABLE `jira_vote` (
  `jira_id` INT NULL,
  `jira_no` VARCHAR(45) NOT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `type` INT NULL,
  PRIMARY KEY (`jira_no`,`personne_id`)
);

CREATE TABLE `jira_work_log` (
  `date` DATETIME NULL,
  `description` VARCHAR(200) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `jira_id` INT NULL,
  `statut` INT NULL,
  `timer` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `journal` (
  `activite_exterieur` INT NULL,
  `activite_exterieur_note` VARCHAR(100) NULL,
  `alimentation` INT NULL,
  `alimentation_note` VARCHAR(100) NULL,
  `date_journal` DATETIME NULL,
  `email_id` INT NULL,
  `fait` INT NULL,
  `humeur` INT NULL,
  `humeur_note` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `interaction` INT NULL,
  `interaction_note` VARCHAR(100) NULL,
  `note` VARCHAR(4000) NULL,
  `participation` INT NULL,
  `participation_note` VARCHAR(100) NULL,
  `personne_id` VARCHAR(255) NULL,
  `responsable_id` VARCHAR(255) NULL,
  `selle` INT NULL,
  `selle_note` VARCHAR(100) NULL,
  `sommeil` INT NULL,
  `sommeil_note` VARCHAR(100) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `langue` (
  `bc_id` INT NULL,
  `description` VARCHAR(45) NULL,
  `ID` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(45) NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `liste_rappel_param` (
  `bc_id` INT NULL,
  `compteur_employe` INT NULL,
  `connect_link` VARCHAR(255) NULL,
  `date_debut_cycle_paie` DATETIME NULL,
  `debut_rotation_heure` DATETIME NULL,
  `debut_rotation_horaire` DATETIME NULL,
  `document_logo_id` VARCHAR(200) NULL,
  `doc_delay_after` INT NOT NULL DEFAULT 0,
  `doc_delay_before` INT NOT NULL DEFAULT 0,
  `fin_rotation_heure` DATETIME NULL,
  `from_adr` VARCHAR(255) NULL,
  `ft_import_horaire` TINYINT(1) NULL,
  `heure_semaine` DOUBLE NULL,
  `horairecode_absence_id` INT NULL,
  `horairecode_debut_lt` INT NULL,
  `horairecode_default_id` INT NULL,
  `horairecode_groupe_id` INT NULL,
  `horairecode_presence_id` INT NULL,
  `horairecode_rempl_avantage` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `interval_rotation_heure` DATETIME NULL,
  `max_demi_journee` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `min_demi_journee` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `mode_assurance` INT NULL,
  `montant_ass_membre` DECIMAL(12,2) NULL,
  `montant_ass_nonmembre` DECIMAL(12,2) NULL,
  `new_reglement` TINYINT(1) NULL,
  `no_cie` VARCHAR(20) NULL,
  `pay_week` INT NULL,
  `presence_delai` DATETIME NULL,
  `round_heure` INT NULL,
  `round_heure_end` INT NULL,
  `round_up_limit` INT NULL,
  `round_up_limit_end` INT NULL,
  `semaine` INT NULL,
  `synchro_allergie` INT NULL,
  `synchro_contact` INT NULL,
  `synchro_empechement` INT NULL,
  `synchro_secourisme` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `log_horaire` (
  `bc_id` INT NOT NULL DEFAULT 0,
  `email` VARCHAR(250) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `message` MEDIUMTEXT NULL,
  `timestamp` DATETIME NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `medicament` (
  `bc_id` INT NULL,
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `medicament_personne` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `medicament_id` INT NULL,
  `note` TEXT NULL,
  `personne_id` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `message` (
  `bc_id` INT NOT NULL DEFAULT 0,
  `body` MEDIUMTEXT NOT NULL DEFAULT '',
  `date` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `id` INT NOT NULL AUTO_INCREMENT,
  `type` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `message_destinataire` (
  `answer` MEDIUMTEXT NULL,
  `bc_id` INT NOT NULL DEFAULT 0,
  `body_final` MEDIUMTEXT NOT NULL DEFAULT '',
  `date_answered` DATETIME NULL,
  `date_invoiced` DATETIME NULL,
  `date_sent` DATETIME NULL,
  `from` VARCHAR(20) NULL,
  `invoiced` TINYINT(1) NOT NULL DEFAULT 0,
  `message_id` INT NOT NULL,
  `personne_id` VARCHAR(100) NOT NULL,
  `statut` INT NOT NULL DEFAULT 0,
  `to` VARCHAR(20) NULL,
  `twilio_message_id` VARCHAR(100) NULL,
  `twilio_statut` INT NULL,
  PRIMARY KEY (`message_id`,`personne_id`)
);

CREATE TABLE `message_utilisateur` (
  `date` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `img_link` VARCHAR(2000) NULL,
  `link` VARCHAR(2000) NULL,
  `message` TEXT NULL,
  `titre` VARCHAR(1000) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `paie_code` (
  `archived` TINYINT(1) NULL,
  `bc_id` INT NULL,
  `description` VARCHAR(80) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `paie_code_type` (
  `bc_id` INT NULL,
  `code` VARCHAR(10) NULL,
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  `sort` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `paie_periode` (
  `bc_id` INT NULL,
  `date_debut` DATETIME NULL,
  `date_fin` DATETIME NULL,
  `date_paie` DATETIME NULL,
  `description` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  `repas_initialized` TINYINT(1) NOT NULL DEFAULT 0,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `pays` (
  `alpha2` VARCHAR(2) NOT NULL DEFAULT '',
  `id` INT NOT NULL AUTO_INCREMENT,
  `nom` VARCHAR(255) NOT NULL DEFAULT '',
  PRIMARY KEY (`id`)
);

CREATE TABLE `personne_document` (
  `document_id` VARCHAR(255) NOT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `visibility` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`document_id`,`personne_id`)
);

CREATE TABLE `personne_langue` (
  `langue_id` INT NOT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `principal` INT NULL,
  PRIMARY KEY (`langue_id`,`personne_id`)
);

CREATE TABLE `personne_lien` (
  `aut_venir_chercher` TINYINT(1) NULL,
  `contact_urgence` TINYINT(1) NOT NULL DEFAULT 0,
  `csg_statut` INT NOT NULL DEFAULT 0,
  `date_modif` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `id_csg` INT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `personne_liee_id` VARCHAR(255) NOT NULL,
  `type` INT NULL,
  `type_lien` VARCHAR(1) NULL,
  PRIMARY KEY (`personne_id`,`personne_liee_id`)
);

CREATE TABLE `personne_mf` (
  `date_debut` DATETIME NULL,
  `date_fin` DATETIME NULL,
  `mf_id` VARCHAR(255) NOT NULL,
  `note` VARCHAR(1000) NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `statut` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`mf_id`,`personne_id`)
);

CREATE TABLE `personne_telephone_type` (
  `personne_id` VARCHAR(255) NOT NULL,
  `telephone1_type_id` INT NULL,
  `telephone2_type_id` INT NULL,
  `telephone3_type_id` INT NULL,
  `telephone4_type_id` INT NULL,
  PRIMARY KEY (`personne_id`)
);

CREATE TABLE `personne_texte` (
  `personne_id` VARCHAR(255) NOT NULL,
  `texte` LONGTEXT NULL,
  PRIMARY KEY (`personne_id`)
);

CREATE TABLE `plainte` (
  `attente` TEXT NULL,
  `bc_id` INT NOT NULL DEFAULT 0,
  `date` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `demarche_description` TEXT NULL,
  `demarche_effectue` TINYINT(1) NOT NULL DEFAULT 0,
  `description` TEXT NULL,
  `email` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `mf_id` VARCHAR(100) NOT NULL DEFAULT '',
  `nom` VARCHAR(60) NULL,
  `note` TEXT NULL,
  `prenom` VARCHAR(60) NULL,
  `statut` INT NOT NULL DEFAULT 0,
  `sujet` VARCHAR(512) NOT NULL DEFAULT '',
  `telephone` VARCHAR(10) NULL,
  `type` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `planif_retour_info_client` (
  `bc_id` INT NOT NULL,
  `courriel` VARCHAR(255) NULL,
  `nom` VARCHAR(255) NULL,
  `telephone` VARCHAR(255) NULL,
  PRIMARY KEY (`bc_id`)
);

CREATE TABLE `presence` (
  `bc_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `ip` VARCHAR(45) NULL,
  `lieu_id` INT NULL,
  `mf_id` VARCHAR(255) NULL,
  `personne_id` VARCHAR(255) NULL,
  `start_time` DATETIME NULL,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `presence_ft_horaire` (
  `bc_id` INT NULL,
  `horaire_id` INT NOT NULL,
  `presence_ft_id` INT NOT NULL,
  PRIMARY KEY (`horaire_id`,`presence_ft_id`)
);

CREATE TABLE `presence_ft_presence_histo` (
  `bc_id` INT NULL,
  `presence_ft_id` INT NOT NULL,
  `presence_histo_id` INT NOT NULL,
  PRIMARY KEY (`presence_ft_id`,`presence_histo_id`)
);

CREATE TABLE `presence_histo` (
  `bc_id` INT NULL,
  `date_histo` DATETIME NULL,
  `date_imported` DATETIME NULL,
  `date_load` DATETIME NULL,
  `end_time` DATETIME NULL,
  `export_csg` INT NOT NULL DEFAULT 0,
  `groupe_age_id` INT NULL,
  `horairecode_id` INT NULL,
  `horaire_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `imported` INT NULL,
  `installation_id` INT NULL,
  `installation_puce_id` INT NULL,
  `ip` VARCHAR(45) NULL,
  `lieu_id` INT NULL,
  `mf_id` VARCHAR(100) NULL,
  `personne_id` VARCHAR(100) NULL,
  `service_id` INT NULL,
  `start_time` DATETIME NULL,
  `statut` INT NULL,
  `systeme` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `presence_histo_detail` (
  `bc_id` INT NULL,
  `day` INT NOT NULL DEFAULT 0,
  `hour` INT NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `presence` INT NOT NULL DEFAULT 0,
  `presence_histo_id` INT NOT NULL DEFAULT 0,
  `start_time` DATETIME NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `presence_periode` (
  `calendrier` INT NOT NULL DEFAULT 0,
  `date_debut` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `date_fin` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `date_paiement` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `date_reclamation_subvention` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `date_remise_fiche_assiduite` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `presence_traitement` (
  `bc_id` INT NULL,
  `date` DATETIME NULL,
  `duree` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `installation_id` INT NULL,
  `ip` VARCHAR(45) NULL,
  `puce_id` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `province` (
  `abv` VARCHAR(2) NOT NULL DEFAULT '',
  `id` INT NOT NULL AUTO_INCREMENT,
  `nom` VARCHAR(255) NOT NULL DEFAULT '',
  `pays_id` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `puce` (
  `bc_id` INT NULL,
  `code` VARCHAR(45) NULL,
  `date` DATETIME NULL,
  `id` VARCHAR(20) NOT NULL,
  `installation_id` INT NULL,
  `ip` VARCHAR(45) NULL,
  `server` VARCHAR(255) NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `raison_dispo` (
  `bc_id` INT NULL,
  `description` VARCHAR(250) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rappel` (
  `debut` DATETIME NULL,
  `defaut` INT NULL,
  `description` VARCHAR(255) NULL,
  `fin` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `key_field` VARCHAR(500) NULL,
  `main_table` VARCHAR(255) NULL,
  `message` MEDIUMTEXT NULL,
  `message2` MEDIUMTEXT NULL,
  `parallel` TINYINT(1) NOT NULL DEFAULT 0,
  `send_type` INT NOT NULL DEFAULT 0,
  `sql_text` MEDIUMTEXT NULL,
  `sub_type` INT NULL,
  `suivi_type` INT NULL,
  `sujet` VARCHAR(1000) NULL,
  `template` MEDIUMTEXT NULL,
  `type` INT NULL,
  `update_done` VARCHAR(2000) NULL,
  `visible` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rappel_bc` (
  `bc_id` INT NOT NULL,
  `frequence_rappel` INT NULL,
  `rappel_id` INT NOT NULL,
  `send_type` INT NOT NULL DEFAULT 0,
  `statut` INT NULL,
  `sujet` VARCHAR(500) NULL,
  `template` MEDIUMTEXT NULL,
  `template2` MEDIUMTEXT NULL,
  `type` INT NULL,
  `unite_rappel` INT NULL,
  PRIMARY KEY (`bc_id`,`rappel_id`)
);

CREATE TABLE `rappel_personne` (
  `contexte` VARCHAR(100) NULL,
  `email_id` INT NULL,
  `key_value` VARCHAR(255) NOT NULL,
  `last_sent` DATETIME NULL,
  `message_id` INT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `provenance` VARCHAR(45) NULL,
  `rappel_id` INT NOT NULL,
  PRIMARY KEY (`key_value`,`personne_id`,`rappel_id`)
);

CREATE TABLE `rappel_personne_crm` (
  `key_value` VARCHAR(255) NOT NULL,
  `last_sent` DATETIME NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `rappel_id` INT NOT NULL,
  PRIMARY KEY (`key_value`,`personne_id`,`rappel_id`)
);

CREATE TABLE `rappel_suivi_user` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `personne_id` VARCHAR(255) NULL,
  `rappel` INT NULL,
  `suivi_id` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rappel_suivi_user_crm` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `personne_id` VARCHAR(255) NULL,
  `rappel` INT NULL,
  `suivi_id` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_activite` (
  `annee` INT NULL,
  `bc_id` INT NULL,
  `date_debut` DATETIME NULL,
  `date_fin` DATETIME NULL,
  `date_modif` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_activite_assistante` (
  `date_debut` DATETIME NULL,
  `date_fin` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `mf_id` VARCHAR(255) NULL,
  `nom` VARCHAR(100) NULL,
  `nom_rsg` VARCHAR(100) NULL,
  `personne_id` VARCHAR(100) NULL,
  `prenom` VARCHAR(100) NULL,
  `prenom_rsg` VARCHAR(100) NULL,
  `rapport_activite_id` INT NULL,
  `sexe` VARCHAR(100) NULL,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_activite_heure_ouverture` (
  `heure_par_jour` DECIMAL(12,2) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `mf_id` VARCHAR(255) NULL,
  `nom` VARCHAR(100) NULL,
  `prenom` VARCHAR(100) NULL,
  `rapport_activite_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_activite_heure_ouverture_type` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `mf_id` VARCHAR(255) NULL,
  `nom` VARCHAR(100) NULL,
  `nombre` INT NULL,
  `prenom` VARCHAR(100) NULL,
  `rapport_activite_id` INT NULL,
  `type` VARCHAR(100) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_activite_requerante` (
  `candidature_id` INT NULL,
  `dateCandidature` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `nom` VARCHAR(100) NULL,
  `prenom` VARCHAR(100) NULL,
  `rapport_activite_id` INT NULL,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_activite_rsg` (
  `date_cessation` DATETIME NULL,
  `date_debut_bc` DATETIME NULL,
  `date_fin_bc` DATETIME NULL,
  `date_reconnaissance` DATETIME NULL,
  `date_suspension` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `logo` TINYINT(1) NOT NULL DEFAULT 0,
  `mf_id` VARCHAR(255) NULL,
  `nom` VARCHAR(100) NULL,
  `personne_id` VARCHAR(255) NULL,
  `place_total` INT NOT NULL DEFAULT 0,
  `prenom` VARCHAR(100) NULL,
  `rapport_activite_id` INT NULL,
  `reconnu` TINYINT(1) NOT NULL DEFAULT 0,
  `sexe` VARCHAR(1) NULL,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_visite` (
  `bc_id` INT NULL,
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_visite_categorie` (
  `description` VARCHAR(50) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `ordre` INT NULL,
  `rapport_visite_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_visite_choix` (
  `bc_id` INT NULL,
  `choix` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_visite_detail` (
  `code` VARCHAR(45) NULL,
  `description` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `include_note` INT NULL,
  `ordre` INT NULL,
  `rapport_visite_categorie_id` INT NULL,
  `rapport_visite_choix_id` INT NULL,
  `rapport_visite_id` INT NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_visite_reponse` (
  `bc_id` INT NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `rapport_visite_choix_id` INT NOT NULL DEFAULT 0,
  `reponse` VARCHAR(255) NULL,
  `rapport_visite_question_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `rapport_visite_resultat` (
  `archived` INT NULL,
  `date_rapport` DATETIME NULL,
  `date_visite` DATETIME NULL,
  `document_id` VARCHAR(255) NULL,
  `email_id` INT NULL,
  `id` VARCHAR(100) NOT NULL,
  `installation_id` INT NULL,
  `mf_id` VARCHAR(255) NULL,
  `numero_unique` BIGINT NOT NULL AUTO_INCREMENT,
  `personne_id` VARCHAR(255) NULL,
  `rapport_description` VARCHAR(100) NULL,
  `rapport_visite_id` INT NULL,
  `signature` TEXT NULL,
  PRIMARY KEY (`id`),
  UNIQUE KEY `uk_numero_unique` (`numero_unique`)
);

CREATE TABLE `rapport_visite_resultat_detail` (
  `categorie_description` TEXT NULL,
  `categorie_ordre` INT NULL,
  `detail_code` TEXT NULL,
  `detail_description` TEXT NULL,
  `detail_include_note` INT NULL,
  `detail_ordre` INT NULL,
  `detail_type` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `note` TEXT NULL,
  `numeric_value` DECIMAL(12,2) NULL,
  `rapport_visite_detail_id` INT NULL,
  `rapport_visite_resultat_id` VARCHAR(255) NULL,
  `text_value` TEXT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `region` (
  `bc_id` INT NULL,
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `reglement` (
  `code` VARCHAR(100) NULL,
  `date_debut` DATETIME NULL,
  `date_fin` DATETIME NULL,
  `description` VARCHAR(250) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `reglement_chapitre` (
  `code` TEXT NULL,
  `description` TEXT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `reglement_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `reglement_detail` (
  `code` TEXT NULL,
  `description` TEXT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `reglement_section_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `reglement_section` (
  `code` VARCHAR(45) NULL,
  `description` VARCHAR(1000) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `reglement_chapitre_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `remplacement` (
  `bc_id` INT NULL,
  `confirmation_installation` INT NULL,
  `confirmation_personne` INT NULL,
  `conf_inst_date` DATETIME NULL,
  `conf_pers_date` DATETIME NULL,
  `date` DATETIME NULL,
  `date_creation` DATETIME NULL,
  `date_modification` DATETIME NULL,
  `fonction_id` INT NULL,
  `groupe_age_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `installation_id` INT NULL,
  `modification` TINYINT(1) NULL,
  `note` VARCHAR(2000) NULL,
  `note_client` VARCHAR(2000) NULL,
  `personne_creation_id` VARCHAR(255) NULL,
  `personne_id` VARCHAR(255) NULL,
  `personne_modification_id` VARCHAR(255) NULL,
  `qualifie` INT NULL,
  `statut` INT NULL,
  `tache_id` INT NULL,
  `voiture_requise` TINYINT(1) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `remplacement_demande_employe` (
  `date` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `note` VARCHAR(1000) NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `remplacement_id` INT NOT NULL,
  `response` INT NOT NULL DEFAULT 0,
  `response_date` DATETIME NULL,
  `sent` TINYINT(1) NOT NULL DEFAULT 0,
  `sent_date` DATETIME NULL,
  PRIMARY KEY (`personne_id`,`remplacement_id`)
);

CREATE TABLE `remplacement_frais` (
  `description` VARCHAR(100) NULL,
  `frais_id` INT NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `remplacement_id` INT NOT NULL DEFAULT 0,
  `valeur` DECIMAL(12,2) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `remplacement_texte` (
  `remplacement_id` INT NOT NULL,
  `texte` LONGTEXT NULL,
  PRIMARY KEY (`remplacement_id`)
);

CREATE TABLE `role` (
  `amisgest` TINYINT(1) NULL,
  `common_role_id` VARCHAR(100) NULL,
  `description` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `mobile` TINYINT(1) NULL,
  `role_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `role_personne` (
  `description` VARCHAR(45) NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `role_id` INT NOT NULL,
  PRIMARY KEY (`personne_id`,`role_id`)
);

CREATE TABLE `service` (
  `bc_id` INT NULL,
  `depart_auto` TINYINT(1) NOT NULL DEFAULT 0,
  `description` VARCHAR(100) NULL,
  `groupe_age_sys_id` INT NULL,
  `heure_debut` DATETIME NULL,
  `heure_fin` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  `pcr` TINYINT(1) NOT NULL DEFAULT 0,
  `plage` VARCHAR(1) NULL,
  `service_type_id` INT NULL,
  `type` VARCHAR(50) NULL,
  `unite` DECIMAL(12,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `service_log` (
  `bc_id` INT NULL,
  `date` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `message` VARCHAR(2000) NULL,
  `public_key` VARCHAR(255) NULL,
  `serveur` VARCHAR(255) NULL,
  `service_log_message_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `statut` (
  `approbation_web` INT NULL,
  `bc_id` INT NULL,
  `complete` INT NULL,
  `defaut` INT NULL,
  `demande` INT NULL,
  `demande_employe` TINYINT(1) NOT NULL DEFAULT 0,
  `description` VARCHAR(60) NULL,
  `description_web` VARCHAR(60) NULL,
  `filtre_web` TINYINT(1) NULL,
  `horaire` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `type` INT NULL,
  `used` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `statut_emploi` (
  `bc_id` INT NULL,
  `description` VARCHAR(100) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `ordre_liste_rappel` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `suivi` (
  `aec` INT NULL,
  `assistante` INT NULL,
  `bac` INT NULL,
  `bc_id` INT NULL,
  `cer` INT NULL,
  `debut` VARCHAR(8) NULL,
  `dec` INT NULL,
  `description` VARCHAR(1000) NULL,
  `email_actif` INT NULL,
  `fin` VARCHAR(8) NULL,
  `frequence` INT NULL,
  `frequence_rappel` INT NULL,
  `id` VARCHAR(255) NOT NULL,
  `id_assrempl` INT NULL,
  `remplacante` INT NULL,
  `rsg` INT NULL,
  `sub_type` INT NULL,
  `suivi_type` INT NOT NULL DEFAULT 0,
  `titre` VARCHAR(300) NULL,
  `titre1` VARCHAR(100) NULL,
  `titre2` VARCHAR(100) NULL,
  `titre3` VARCHAR(100) NULL,
  `titre4` VARCHAR(100) NULL,
  `titre5` VARCHAR(100) NULL,
  `unique` INT NULL,
  `unite` INT NULL,
  `unite_rappel` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `suivi_date` (
  `bc_email_id` INT NULL,
  `bc_id` INT NULL,
  `date` VARCHAR(12) NULL,
  `date_d` DATETIME NULL,
  `date_reelle` VARCHAR(12) NULL,
  `date_reelle_calc` DATETIME NULL,
  `date_reelle_d` DATETIME NULL,
  `date_statut` DATETIME NULL,
  `document_id` VARCHAR(255) NULL,
  `id` VARCHAR(255) NOT NULL,
  `installation_id` INT NULL,
  `job` INT NULL,
  `mf_id` VARCHAR(100) NULL,
  `modifie_le` DATETIME NULL,
  `note` VARCHAR(2000) NULL,
  `note2` VARCHAR(2000) NULL,
  `note3` VARCHAR(2000) NULL,
  `note4` VARCHAR(2000) NULL,
  `note5` VARCHAR(2000) NULL,
  `no_article` VARCHAR(50) NULL,
  `parent_id` VARCHAR(255) NULL,
  `personne_id` VARCHAR(100) NULL,
  `rappel_count` INT NOT NULL DEFAULT 0,
  `rappel_counter` INT NOT NULL DEFAULT 0,
  `rsg_email_id` INT NULL,
  `suivi_id` VARCHAR(255) NULL,
  `suivi_type_calc` INT NULL,
  `traiter` INT NOT NULL DEFAULT 0,
  `type1` INT NULL,
  `unique` INT NOT NULL AUTO_INCREMENT,
  `usager_id` VARCHAR(100) NULL,
  `value` DOUBLE NULL,
  `visibilite` INT NULL,
  `Watchguard` VARCHAR(255) NULL,
  PRIMARY KEY (`unique`),
  UNIQUE KEY `uk_id` (`id`)
);

CREATE TABLE `suivi_date_reglement` (
  `bc_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `reglement_detail_id` INT NULL,
  `suivi_date_id` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `suivi_date_template` (
  `suivi_date_id` VARCHAR(255) NOT NULL,
  `suivi_template_id` INT NOT NULL,
  PRIMARY KEY (`suivi_date_id`,`suivi_template_id`)
);

CREATE TABLE `suivi_document` (
  `document_id` VARCHAR(255) NOT NULL,
  `suivi_date_id` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`document_id`,`suivi_date_id`)
);

CREATE TABLE `suivi_template` (
  `bc_id` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `suivi_id` VARCHAR(255) NULL,
  `texte` VARCHAR(255) NULL,
  `titre` VARCHAR(255) NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `suivi_text` (
  `suivi_date_id` VARCHAR(255) NOT NULL,
  `texte` LONGTEXT NULL,
  PRIMARY KEY (`suivi_date_id`)
);

CREATE TABLE `syndicat` (
  `bc_id` INT NULL,
  `calcul_anc` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `max_heure_annee` DECIMAL(12,2) NULL,
  `nom` VARCHAR(100) NULL,
  `statut` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `tableau` (
  `balayage_employe` TINYINT(1) NULL,
  `balayage_enfant` TINYINT(1) NULL,
  `balayage_frequence` INT NULL,
  `bc_remote_access_id` INT NULL,
  `description` VARCHAR(255) NULL,
  `duree_relais` INT NULL,
  `frequence_lecture` INT NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `installation_id` INT NULL,
  `ip` VARCHAR(255) NULL,
  `keep_alive` INT NULL,
  `last_ping` DATETIME NULL,
  `last_ping_count` INT NOT NULL DEFAULT 0,
  `last_synchro_acces` DATETIME NULL,
  `load_puce_auto` INT NULL,
  `note` VARCHAR(255) NULL,
  `planif_synchro_acces` DATETIME NULL,
  `tableau_count` INT NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `tableau_panne` (
  `bc_id` INT NULL,
  `creation_time` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
  `description` VARCHAR(255) NULL,
  `email_id` INT NULL,
  `end_time` DATETIME NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `ip` VARCHAR(45) NULL,
  `jira_courriel_id` VARCHAR(45) NULL,
  `jira_id` VARCHAR(45) NULL,
  `last_sent` DATETIME NULL,
  `raison` VARCHAR(500) NULL,
  `start_time` DATETIME NULL,
  `tableau_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `tableau_personne` (
  `personne_id` VARCHAR(255) NOT NULL,
  `tableau_id` INT NOT NULL,
  PRIMARY KEY (`personne_id`,`tableau_id`)
);

CREATE TABLE `tableau_presence` (
  `bc_id` INT NOT NULL DEFAULT 0,
  `date_modif` DATETIME NULL,
  `id` VARCHAR(255) NULL,
  `ip` VARCHAR(45) NOT NULL DEFAULT '',
  `key` INT NOT NULL AUTO_INCREMENT,
  `puce_id` VARCHAR(255) NOT NULL DEFAULT '',
  `server` VARCHAR(255) NULL,
  PRIMARY KEY (`key`)
);

CREATE TABLE `tache` (
  `bc_id` INT NULL,
  `description` VARCHAR(255) NULL,
  `description_web` VARCHAR(60) NULL,
  `filtre_web` TINYINT(1) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `import_key` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `taux_facturation` (
  `bc_id` INT NULL,
  `description` VARCHAR(45) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  `taux` DECIMAL(12,2) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `telephone_type` (
  `description` VARCHAR(255) NULL,
  `id` INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`id`)
);

CREATE TABLE `user_crm_option` (
  `installation_id` INT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `type_impression` INT NULL,
  PRIMARY KEY (`personne_id`)
);

CREATE TABLE `user_option` (
  `depart_click_simple` INT NULL,
  `installation_id` INT NULL,
  `personne_id` VARCHAR(255) NOT NULL,
  `presence_absent_a_la_fin` INT NULL,
  `presence_affichage_nom` VARCHAR(255) NULL,
  `presence_ask_service` INT NULL,
  `presence_cadre_couleur` INT NULL,
  `presence_click_simple` INT NULL,
  `presence_debut_rounding` INT NOT NULL DEFAULT 0,
  `presence_deplacement` INT NULL,
  `presence_dossier_puce` INT NOT NULL DEFAULT 0,
  `presence_fin_rounding` INT NOT NULL DEFAULT 0,
  `presence_groupe_age` INT NOT NULL DEFAULT 0,
  `presence_groupe_id` VARCHAR(100) NULL,
  `presence_minute` INT NOT NULL DEFAULT 0,
  `presence_show_personne_no_contract` INT NULL,
  `presence_type_affichage` VARCHAR(255) NULL,
  `ribbon_minimized` TINYINT(1) NULL,
  `type_impression` INT NULL,
  `use_oob` TINYINT(1) NULL,
  `use_ribbon_menu` TINYINT(1) NULL,
  PRIMARY KEY (`personne_id`)
);

CREATE TABLE `visitemf` (
  `bc_id` INT NULL,
  `debut` DATETIME NULL,
  `fin` DATETIME NULL,
  `id` VARCHAR(255) NOT NULL,
  `import_key` VARCHAR(255) NULL,
  `ladate` DATETIME NULL,
  `ladate_fin` DATETIME NULL,
  `note` VARCHAR(1000) NULL,
  `note2` TEXT NULL,
  `personne_id` VARCHAR(100) NOT NULL DEFAULT '',
  `rsg_id` VARCHAR(100) NOT NULL DEFAULT '',
  `statut` INT NULL,
  `type` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `visitemf_suivi_date` (
  `suivi_date_id` VARCHAR(255) NOT NULL,
  `visitemf_id` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`suivi_date_id`,`visitemf_id`)
);

-- Part 2: tables named only by hand-written SQL.

CREATE TABLE `activite` (
  `id` VARCHAR(64) NOT NULL,
  `personne_id` VARCHAR(64) NULL,
  `nom` VARCHAR(255) NULL,
  `description` TEXT NULL,
  `benefice` TEXT NULL,
  `cout` DOUBLE NOT NULL DEFAULT 0,
  `duree` DOUBLE NOT NULL DEFAULT 0,
  `groupe_age_id` INT NULL,
  `notes` TEXT NULL,
  `theme_id` INT NULL,
  `type_activite_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `activite_theme` (
  `activite_id` VARCHAR(64) NOT NULL,
  `theme_id` INT NOT NULL,
  PRIMARY KEY (`activite_id`,`theme_id`)
);

CREATE TABLE `all_time` (
  `time` TIME NOT NULL,
  PRIMARY KEY (`time`)
);
INSERT INTO `all_time` (`time`) SELECT SEC_TO_TIME(`seq` * 60) FROM `seq_0_to_1439`;

CREATE TABLE `covid_questionnaire_note` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `covid_questionnaire_id` INT NOT NULL,
  `question_note` TEXT NULL,
  PRIMARY KEY (`id`),
  KEY `ix_covid_questionnaire_id` (`covid_questionnaire_id`)
);

CREATE TABLE `custom_field` (
  `id` VARCHAR(64) NOT NULL,
  `display_label` VARCHAR(255) NULL,
  `field_type` INT NOT NULL DEFAULT 0,
  `bc_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `custom_field_detail` (
  `id` VARCHAR(64) NOT NULL,
  `custom_field_id` VARCHAR(64) NULL,
  `location` INT NOT NULL DEFAULT 0,
  `sub_location` INT NOT NULL DEFAULT 0,
  `sub_location_label` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `custom_field_value` (
  `id` VARCHAR(64) NOT NULL,
  `custom_field_detail_id` VARCHAR(64) NULL,
  `key_value` VARCHAR(255) NULL,
  `field_value` TEXT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `ensemble` (
  `id` VARCHAR(64) NOT NULL,
  `description` VARCHAR(255) NULL,
  `days` INT NOT NULL DEFAULT 0,
  `startdate` DATETIME NULL,
  `ressource_id` VARCHAR(64) NULL,
  `theme_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `ensemble_detail` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `ensemble_id` VARCHAR(64) NULL,
  `day` INT NOT NULL DEFAULT 0,
  `activite_id` VARCHAR(64) NULL,
  `time` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `etape` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `activite_id` VARCHAR(64) NULL,
  PRIMARY KEY (`id`),
  KEY `ix_activite_id` (`activite_id`)
);

CREATE TABLE `field_security_role` (
  `field_security_profile_id` INT NOT NULL,
  `role_id` INT NOT NULL,
  PRIMARY KEY (`field_security_profile_id`,`role_id`)
);

CREATE TABLE `fonction` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `description` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `formation` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `description` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `geocode` (
  `code_postal` VARCHAR(7) NOT NULL,
  `lattitude` VARCHAR(20) NULL,
  `longitude` VARCHAR(20) NULL,
  PRIMARY KEY (`code_postal`)
);

CREATE TABLE `groupe_contact_user` (
  `groupe_contact_id` INT NOT NULL,
  `personne_id` VARCHAR(64) NOT NULL,
  PRIMARY KEY (`groupe_contact_id`,`personne_id`)
);

CREATE TABLE `horaire_base` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `base_id` INT NULL,
  `horaire_periode_id` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `import_database_cfg` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `installation` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `nom` VARCHAR(255) NULL,
  `bc_id` INT NULL,
  `bc_groupe_id` INT NULL,
  `statut` INT NULL,
  `mode` INT NOT NULL DEFAULT 0,
  `type` INT NOT NULL DEFAULT 0,
  `region_id` INT NULL,
  `entite_id` INT NULL,
  `syndicat_id` INT NULL,
  `adresse` VARCHAR(255) NULL,
  `ville` VARCHAR(255) NULL,
  `code_postal` VARCHAR(7) NULL,
  `telephone1` VARCHAR(30) NULL,
  `courriel1` VARCHAR(255) NULL,
  `note` VARCHAR(255) NULL,
  `voiture_requise` INT NOT NULL DEFAULT 0,
  `heure_ouverture` TIME NULL,
  `heure_fermeture` TIME NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `materiel` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `activite_id` VARCHAR(64) NULL,
  `ordre` INT NOT NULL DEFAULT 0,
  `description` VARCHAR(255) NULL,
  `quantite` DOUBLE NOT NULL DEFAULT 0,
  `unite` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`),
  KEY `ix_activite_id` (`activite_id`)
);

CREATE TABLE `message_utilisateur_personne` (
  `message_utilisateur_id` INT NOT NULL,
  `personne_id` VARCHAR(64) NOT NULL,
  PRIMARY KEY (`message_utilisateur_id`,`personne_id`)
);

CREATE TABLE `milieu_familial` (
  `id` VARCHAR(64) NOT NULL,
  `nom` VARCHAR(255) NULL,
  `bc_id` INT NULL,
  `statut` INT NULL,
  `agente_ped_id` VARCHAR(64) NULL,
  `agente_conf_id` VARCHAR(64) NULL,
  `assiduite_id` VARCHAR(255) NULL,
  `reclamation_id` VARCHAR(255) NULL,
  `import_key` VARCHAR(255) NULL,
  `longitude` VARCHAR(20) NULL,
  `lattitude` VARCHAR(20) NULL,
  `ville_id` INT NULL,
  `ville` VARCHAR(255) NULL,
  `arme_feu` TINYINT(1) NOT NULL DEFAULT 0,
  `place_total` INT NOT NULL DEFAULT 0,
  `place_dispo` INT NOT NULL DEFAULT 0,
  `date_reconnaissance` DATETIME NULL,
  `adresse` VARCHAR(255) NULL,
  `code_postal` VARCHAR(7) NULL,
  `indicatif1` VARCHAR(3) NULL,
  `tel1part1` VARCHAR(3) NULL,
  `tel1part2` VARCHAR(4) NULL,
  `heure_ouverture_id` VARCHAR(64) NULL,
  `id_rsg_assurance` INT NULL,
  PRIMARY KEY (`id`)
);

CREATE TABLE `personne` (
  `id` VARCHAR(64) NOT NULL,
  `nom` VARCHAR(100) NULL,
  `prenom` VARCHAR(100) NULL,
  `usager` VARCHAR(255) NULL,
  `mot_de_passe` VARCHAR(255) NULL,
  `sexe` VARCHAR(10) NULL,
  `statut` INT NOT NULL DEFAULT 0,
  `date_naissance` DATETIME NULL,
  `note` TEXT NULL,
  `secteur` VARCHAR(100) NULL,
  `assistante` TINYINT(1) NOT NULL DEFAULT 0,
  `remplacante` TINYINT(1) NOT NULL DEFAULT 0,
  `lien` INT NOT NULL DEFAULT 0,
  `bac` TINYINT(1) NOT NULL DEFAULT 0,
  `cer` TINYINT(1) NOT NULL DEFAULT 0,
  `aec` TINYINT(1) NOT NULL DEFAULT 0,
  `dec` TINYINT(1) NOT NULL DEFAULT 0,
  `ville_id` INT NOT NULL DEFAULT 0,
  `adresse` VARCHAR(255) NULL,
  `code_postal` VARCHAR(7) NULL,
  `indicatif1` VARCHAR(3) NULL,
  `indicatif2` VARCHAR(3) NULL,
  `tel1part1` VARCHAR(3) NULL,
  `tel1part2` VARCHAR(4) NULL,
  `tel2part1` VARCHAR(3) NULL,
  `tel2part2` VARCHAR(4) NULL,
  `telephone1` VARCHAR(30) NULL,
  `last_visit` VARCHAR(8) NULL,
  `bc_id` INT NOT NULL DEFAULT 0,
  `mf_id` VARCHAR(64) NULL,
  `installation_id` INT NULL,
  `puce_id` VARCHAR(20) NULL,
  `super` INT NOT NULL DEFAULT 0,
  `admin` INT NOT NULL DEFAULT 0,
  `personne_type_id` INT NOT NULL DEFAULT 0,
  `email_actif` TINYINT(1) NOT NULL DEFAULT 0,
  `date_embauche` DATETIME NULL,
  `date_depart` DATETIME NULL,
  `date_modif` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `import_key` VARCHAR(255) NULL,
  PRIMARY KEY (`id`),
  KEY `ix_usager` (`usager`),
  KEY `ix_mf_id` (`mf_id`)
);

CREATE TABLE `personne_crm` (
  `id` VARCHAR(64) NOT NULL,
  `nom` VARCHAR(100) NULL,
  `prenom` VARCHAR(100) NULL,
  `usager` VARCHAR(255) NULL,
  `bc_id` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `planification` (
  `id` VARCHAR(64) NOT NULL,
  `activite_id` VARCHAR(64) NULL,
  `personne_id` VARCHAR(64) NULL,
  `day` VARCHAR(8) NULL,
  `hour` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);

CREATE TABLE `role_bc` (
  `role_id` INT NOT NULL,
  `bc_id` INT NOT NULL,
  PRIMARY KEY (`role_id`,`bc_id`)
);

CREATE TABLE `session_token` (
  `access_token` VARCHAR(64) NOT NULL,
  `private_key` VARCHAR(64) NULL,
  `personne_id` VARCHAR(64) NULL,
  `bc_id` INT NULL,
  PRIMARY KEY (`access_token`)
);

CREATE TABLE `sms_bc` (
  `bc_id` INT NOT NULL,
  PRIMARY KEY (`bc_id`)
);

CREATE TABLE `ville` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `municipalite` VARCHAR(255) NULL,
  PRIMARY KEY (`id`)
);

-- Views

CREATE VIEW `v_contrat_detail` AS
SELECT `cd`.`bc_id`, `cd`.`contrat_id`, `cd`.`debut_dimanche`, `cd`.`debut_jeudi`, `cd`.`debut_lundi`, `cd`.`debut_mardi`, `cd`.`debut_mercredi`, `cd`.`debut_samedi`, `cd`.`debut_vendredi`, `cd`.`dimanche`, `cd`.`dimanche_ecp`, `cd`.`dimanche_type`, `cd`.`fin_dimanche`, `cd`.`fin_jeudi`, `cd`.`fin_lundi`, `cd`.`fin_mardi`, `cd`.`fin_mercredi`, `cd`.`fin_samedi`, `cd`.`fin_vendredi`, `cd`.`id`, `cd`.`import_key`, `cd`.`installation_id`, `cd`.`jeudi`, `cd`.`jeudi_ecp`, `cd`.`jeudi_type`, `cd`.`lundi`, `cd`.`lundi_ecp`, `cd`.`lundi_type`, `cd`.`mardi`, `cd`.`mardi_ecp`, `cd`.`mardi_type`, `cd`.`mercredi`, `cd`.`mercredi_ecp`, `cd`.`mercredi_type`, `cd`.`mf_id`, `cd`.`note`, `cd`.`periode1_dimanche`, `cd`.`periode1_jeudi`, `cd`.`periode1_lundi`, `cd`.`periode1_mardi`, `cd`.`periode1_mercredi`, `cd`.`periode1_samedi`, `cd`.`periode1_vendredi`, `cd`.`periode2_dimanche`, `cd`.`periode2_jeudi`, `cd`.`periode2_lundi`, `cd`.`periode2_mardi`, `cd`.`periode2_mercredi`, `cd`.`periode2_samedi`, `cd`.`periode2_vendredi`, `cd`.`samedi`, `cd`.`samedi_ecp`, `cd`.`samedi_type`, `cd`.`semaine`, `cd`.`service_id`, `cd`.`vendredi`, `cd`.`vendredi_ecp`, `cd`.`vendredi_type`
FROM `contrat_detail` `cd`
JOIN `contrat` `c` ON `c`.`id` = `cd`.`contrat_id`;

CREATE VIEW `v_secteur` AS
SELECT DISTINCT `p`.`secteur` AS `secteur`
FROM `milieu_familial` `t`
JOIN `personne` `p` ON `p`.`mf_id` = `t`.`id`
WHERE `p`.`secteur` IS NOT NULL AND `p`.`secteur` <> '' AND `t`.`statut` = 208 AND `p`.`statut` = 208;

CREATE VIEW `v_presence_total_statut` AS
SELECT `x`.`bc_id` AS `bc_id`, `x`.`compte` AS `compte`, `x`.`installation` AS `installation`,
       `x`.`installation_id` AS `installation_id`, `x`.`statut` AS `statut`
FROM (
  SELECT `h`.`bc_id` AS `bc_id`, `i`.`id` AS `installation_id`, `i`.`nom` AS `installation`,
         1 AS `statut`, COUNT(DISTINCT `h`.`personne_id`) AS `compte`
  FROM `presence_histo` `h`
  JOIN `personne` `e` ON `e`.`id` = `h`.`personne_id` AND `e`.`personne_type_id` = -1
  JOIN `installation` `i` ON `i`.`id` = `e`.`installation_id`
  WHERE `h`.`statut` <> 2 AND `e`.`statut` = 208
    AND `h`.`end_time` IS NULL
    AND `h`.`start_time` >= CURDATE() AND `h`.`start_time` < CURDATE() + INTERVAL 1 DAY
  GROUP BY `h`.`bc_id`, `i`.`id`, `i`.`nom`
  UNION ALL
  SELECT `h`.`bc_id`, `i`.`id`, `i`.`nom`, 3, COUNT(DISTINCT `h`.`personne_id`)
  FROM `presence_histo` `h`
  JOIN `personne` `e` ON `e`.`id` = `h`.`personne_id` AND `e`.`personne_type_id` = -1
  JOIN `installation` `i` ON `i`.`id` = `e`.`installation_id`
  WHERE `h`.`statut` <> 2 AND `e`.`statut` = 208
    AND `h`.`end_time` IS NOT NULL
    AND NOT EXISTS (SELECT 1 FROM `presence_histo` `hh`
                    WHERE `hh`.`personne_id` = `h`.`personne_id`
                      AND `hh`.`start_time` >= CURDATE() AND `hh`.`start_time` < CURDATE() + INTERVAL 1 DAY
                      AND `hh`.`end_time` IS NULL)
    AND `h`.`start_time` >= CURDATE() AND `h`.`start_time` < CURDATE() + INTERVAL 1 DAY
  GROUP BY `h`.`bc_id`, `i`.`id`, `i`.`nom`
  UNION ALL
  SELECT `h`.`bc_id`, `i`.`id`, `i`.`nom`, 2, COUNT(DISTINCT `h`.`personne_id`)
  FROM `presence_histo` `h`
  JOIN `personne` `e` ON `e`.`id` = `h`.`personne_id` AND `e`.`personne_type_id` = -1
  JOIN `installation` `i` ON `i`.`id` = `e`.`installation_id`
  LEFT JOIN `horairecode` `hc` ON `hc`.`id` = `h`.`horairecode_id`
  WHERE `h`.`statut` = 2 AND `hc`.`code` <> 'C' AND `e`.`statut` = 208
    AND `h`.`start_time` >= CURDATE() AND `h`.`start_time` < CURDATE() + INTERVAL 1 DAY
  GROUP BY `h`.`bc_id`, `i`.`id`, `i`.`nom`
  UNION ALL
  SELECT `e`.`bc_id`, `i`.`id`, `i`.`nom`, 0, COUNT(DISTINCT `e`.`id`)
  FROM `personne` `e`
  JOIN `installation` `i` ON `i`.`id` = `e`.`installation_id`
  LEFT JOIN `presence_histo` `h` ON `h`.`bc_id` = `e`.`bc_id` AND `h`.`personne_id` = `e`.`id`
       AND `h`.`start_time` >= CURDATE() AND `h`.`start_time` < CURDATE() + INTERVAL 1 DAY
  LEFT JOIN `horairecode` `hc` ON `hc`.`id` = `h`.`horairecode_id`
  WHERE `e`.`personne_type_id` = -1 AND (`h`.`id` IS NULL OR `hc`.`code` = 'C')
    AND `e`.`statut` = 208
    AND `e`.`id` IN (
      SELECT `p`.`id`
      FROM `personne` `p`
      JOIN `contrat` `c` ON `c`.`personne_id` = `p`.`id`
      JOIN (SELECT `contrat_id`, MAX(`semaine`) AS `semaine` FROM `contrat_detail` GROUP BY `contrat_id`) `m`
           ON `m`.`contrat_id` = `c`.`id`
      LEFT JOIN `contrat_detail` `cd` ON `cd`.`contrat_id` = `c`.`id` AND `cd`.`bc_id` = `p`.`bc_id`
           AND `cd`.`semaine` = MOD(FLOOR(DATEDIFF(CURDATE(), `c`.`date_debut`) / 7), GREATEST(`m`.`semaine`, `c`.`periodicite`, 1)) + 1
      WHERE `p`.`personne_type_id` = -1 AND CURDATE() >= `c`.`date_debut` AND (CURDATE() <= `c`.`date_fin` OR `c`.`date_fin` IS NULL)
        AND (`p`.`date_embauche` IS NULL OR DATE(`p`.`date_embauche`) <= CURDATE())
        AND (`p`.`date_depart` IS NULL OR DATE(`p`.`date_depart`) >= CURDATE())
        AND (CASE DAYOFWEEK(CURDATE())
               WHEN 1 THEN `cd`.`dimanche` WHEN 2 THEN `cd`.`lundi` WHEN 3 THEN `cd`.`mardi`
               WHEN 4 THEN `cd`.`mercredi` WHEN 5 THEN `cd`.`jeudi` WHEN 6 THEN `cd`.`vendredi`
               WHEN 7 THEN `cd`.`samedi` END) = 1)
  GROUP BY `e`.`bc_id`, `i`.`id`, `i`.`nom`
) `x`;

-- Stored functions

-- IntToInt11: hands a computed integer on as INT(11), so that the reader gets an Int32 column.
CREATE OR REPLACE FUNCTION IntToInt11(v BIGINT) RETURNS INT(11) DETERMINISTIC RETURN v;

-- Sibling databases (the CRM, the other editions, Jira): only the tables, columns and functions that a loader names.
CREATE DATABASE IF NOT EXISTS crm_syvorio;
CREATE OR REPLACE FUNCTION crm_syvorio.intToInt11(v BIGINT) RETURNS INT(11) DETERMINISTIC RETURN v;
CREATE OR REPLACE FUNCTION crm_syvorio.IntToBit1(v BIGINT) RETURNS BIT(1) DETERMINISTIC RETURN v;
-- error_log: MySQLDataUpdater writes here the statement of a save that failed.
CREATE TABLE IF NOT EXISTS crm_syvorio.error_log (`id` INT NOT NULL AUTO_INCREMENT, `type` VARCHAR(100) NULL, `schema_db` VARCHAR(100) NULL,
  `error_message` TEXT NULL, `sql_statement` TEXT NULL, PRIMARY KEY (`id`));

-- ---------------------------------------------------------------------------
-- Schedules and replacements
-- ---------------------------------------------------------------------------

-- horaire_exists(bc, personne, debut, fin): 1 when the person has a schedule (not a base-schedule template, type 1)
-- of the BC on a day from debut to fin (AllDatesRow: one week a row).
CREATE OR REPLACE FUNCTION horaire_exists(p_bc INT, p_personne VARCHAR(100), p_debut DATETIME, p_fin DATETIME) RETURNS TINYINT(1) READS SQL DATA
RETURN EXISTS (SELECT 1 FROM horaire h WHERE h.bc_id = p_bc AND h.personne_id = p_personne AND COALESCE(h.type, 0) <> 1
  AND DATE(h.start_time) BETWEEN DATE(p_debut) AND DATE(p_fin));

-- find_real_replacee(id): a replacement schedule points (horaire_id) at the schedule it replaces, which may itself be a
-- replacement; the real replacee is the first schedule of that chain. NULL when the schedule replaces nobody.
CREATE OR REPLACE FUNCTION find_real_replacee(p_id INT) RETURNS INT(11) READS SQL DATA
RETURN (WITH RECURSIVE c (id, n) AS (
    SELECT h.horaire_id, 1 FROM horaire h WHERE h.id = p_id AND h.horaire_id IS NOT NULL
    UNION ALL SELECT h.horaire_id, c.n + 1 FROM c JOIN horaire h ON h.id = c.id WHERE h.horaire_id IS NOT NULL AND c.n < 100)
  SELECT c.id FROM c JOIN horaire h ON h.id = c.id ORDER BY c.n DESC LIMIT 1);

-- find_real_replacement(id): the schedule that really works in place of this one: the last replacement down the chain
-- (the latest one where several replace the same schedule). NULL when nobody replaces it.
CREATE OR REPLACE FUNCTION find_real_replacement(p_id INT) RETURNS INT(11) READS SQL DATA
RETURN (WITH RECURSIVE c (id, n) AS (
    SELECT h.id, 1 FROM horaire h WHERE h.horaire_id = p_id
    UNION ALL SELECT h.id, c.n + 1 FROM c JOIN horaire h ON h.horaire_id = c.id WHERE c.n < 100)
  SELECT c.id FROM c ORDER BY c.n DESC, c.id DESC LIMIT 1);

-- getsemaine(debut, jour, semaines): the week (1..semaines) of a rotating contract schedule, counted
-- from the contract's start, that holds the day (as v_presence_total_statut counts it).
CREATE OR REPLACE FUNCTION getsemaine(debut DATETIME, jour DATETIME, semaines INT) RETURNS INT DETERMINISTIC
RETURN MOD(FLOOR(DATEDIFF(jour, debut) / 7), GREATEST(COALESCE(semaines, 1), 1)) + 1;

-- ---------------------------------------------------------------------------
-- Follow-ups
-- ---------------------------------------------------------------------------

-- get_echeance: the due date of a follow-up instance, as SuiviDateRow.DatePrevue / GetDatePrevueCalc compute it.
-- The entered real date (date_reelle, yyyyMMdd) when there is one; else the date (yyyyMMdd) plus unite units of
-- frequence (194 year, 195 month, 196 day, 197 week). A recurring frequency (216-219) counts from the recognition
-- date, and gives no date once a date is entered. NULL = no date (DateTime.MinValue); frequency NA (212) gives
-- '9999-12-31' (never, DateTime.MaxValue).
CREATE OR REPLACE FUNCTION get_echeance(frequence INT, unite INT, ladate VARCHAR(12), date_reelle VARCHAR(12), date_reconnaissance DATETIME)
RETURNS DATE DETERMINISTIC
RETURN (SELECT CASE WHEN r IS NOT NULL THEN r
                    WHEN frequence IS NULL THEN NULL
                    WHEN frequence = 212 THEN '9999-12-31'
                    WHEN frequence BETWEEN 216 AND 219 AND d IS NOT NULL THEN NULL
                    WHEN unite IS NULL THEN b
                    WHEN frequence IN (194, 216) THEN b + INTERVAL unite YEAR
                    WHEN frequence IN (195, 217) THEN b + INTERVAL unite MONTH
                    WHEN frequence IN (196, 219) THEN b + INTERVAL unite DAY
                    WHEN frequence IN (197, 218) THEN b + INTERVAL unite WEEK END
        FROM (SELECT NULLIF(STR_TO_DATE(NULLIF(date_reelle, ''), '%Y%m%d'), '0001-01-01') r,
                     NULLIF(STR_TO_DATE(NULLIF(ladate, ''), '%Y%m%d'), '0001-01-01') d,
                     IF(frequence BETWEEN 216 AND 219, DATE(date_reconnaissance), NULLIF(STR_TO_DATE(NULLIF(ladate, ''), '%Y%m%d'), '0001-01-01')) b) x);

-- get_rappel: the reminder date before a due date, as SuiviDateRow.GetDateRappel computes it: the due date less
-- unite_rappel units of frequence_rappel; the due date itself when no unit is given; yesterday when there is no
-- due date; never ('9999-12-31') for any other frequency.
CREATE OR REPLACE FUNCTION get_rappel(suivi_type INT, frequence_rappel INT, unite_rappel INT, echeance DATETIME)
RETURNS DATE NOT DETERMINISTIC NO SQL
RETURN CASE WHEN echeance IS NULL THEN CURRENT_DATE() - INTERVAL 1 DAY
            WHEN unite_rappel IS NULL THEN DATE(echeance)
            WHEN frequence_rappel = 194 THEN DATE(echeance) - INTERVAL unite_rappel YEAR
            WHEN frequence_rappel = 195 THEN DATE(echeance) - INTERVAL unite_rappel MONTH
            WHEN frequence_rappel = 196 THEN DATE(echeance) - INTERVAL unite_rappel DAY
            WHEN frequence_rappel = 197 THEN DATE(echeance) - INTERVAL unite_rappel WEEK
            ELSE '9999-12-31' END;

-- suivi_date_calc: each follow-up date's reminder, as SuiviDateRow's loaders compute it.
CREATE VIEW `suivi_date_calc` AS
SELECT `t`.`id`, `t`.`mf_id`, `s`.`bc_id`, get_rappel(`s`.`suivi_type`, `s`.`frequence_rappel`, `s`.`unite_rappel`, get_echeance(`s`.`frequence`, `s`.`unite`, `t`.`date`, `t`.`date_reelle`, NULL)) AS `date_rappel`
FROM `suivi_date` `t`
JOIN `suivi` `s` ON `s`.`id` = `t`.`suivi_id`;

CREATE VIEW `v_rappel_suivi` AS
SELECT `sdc`.`bc_id` AS `bc_id`,
       COUNT(*) AS `compte`,
       `bc`.`nom` AS `nom`,
       `s`.`sub_type` AS `sub_type`,
       `s`.`id` AS `suivi_id`,
       `s`.`suivi_type` AS `suivi_type`,
       `s`.`titre` AS `titre`
FROM `suivi` `s`
JOIN `suivi_date` `sd` ON `s`.`id` = `sd`.`suivi_id`
JOIN `suivi_date_calc` `sdc` ON `sd`.`id` = `sdc`.`id` AND `sd`.`mf_id` = `sdc`.`mf_id`
JOIN `personne` `rsg` ON `sd`.`mf_id` = `rsg`.`mf_id` AND `rsg`.`personne_type_id` = 2 AND `rsg`.`statut` = 208
JOIN `bureau_coord` `bc` ON `s`.`bc_id` = `bc`.`id`
JOIN `milieu_familial` `mf` ON `mf`.`id` = `sd`.`mf_id`
JOIN `personne` `pp` ON `sd`.`personne_id` = `pp`.`id`
WHERE `s`.`suivi_type` IN (199,202,203,210,211,230)
  AND (`s`.`suivi_type` <> 199 OR ((`pp`.`remplacante` = 1 AND `s`.`remplacante` = 1) OR (`pp`.`assistante` = 1 AND `s`.`assistante` = 1) OR (`pp`.`personne_type_id` = 2 AND `s`.`rsg` = 1)))
  AND (`s`.`suivi_type` <> 199 OR (CASE WHEN (`pp`.`aec` = 1 AND `s`.`aec` = 1) OR (`pp`.`dec` = 1 AND `s`.`dec` = 1) OR (`pp`.`bac` = 1 AND `s`.`bac` = 1) OR (`pp`.`cer` = 1 AND `s`.`cer` = 1) THEN 0 ELSE 1 END = 1))
  AND (`pp`.`personne_type_id` NOT IN (229) OR `s`.`suivi_type` <> 202)
  AND `sdc`.`date_rappel` <= CURRENT_DATE() AND `sdc`.`date_rappel` IS NOT NULL
GROUP BY `sdc`.`bc_id`, `bc`.`nom`, `s`.`id`, `s`.`titre`, `s`.`sub_type`, `s`.`suivi_type`;

-- The management edition's follow-ups that VRappelSuiviRow.LoadStatAsync counts (same columns as the local tables).
CREATE DATABASE IF NOT EXISTS syvorio_gestion;
CREATE TABLE IF NOT EXISTS syvorio_gestion.personne LIKE personne;
CREATE TABLE IF NOT EXISTS syvorio_gestion.bureau_coord LIKE bureau_coord;
CREATE TABLE IF NOT EXISTS syvorio_gestion.milieu_familial LIKE milieu_familial;
CREATE TABLE IF NOT EXISTS syvorio_gestion.suivi LIKE suivi;
CREATE TABLE IF NOT EXISTS syvorio_gestion.suivi_date LIKE suivi_date;
-- The same reminders there, through this database's functions.
EXECUTE IMMEDIATE CONCAT('CREATE OR REPLACE VIEW syvorio_gestion.suivi_date_calc AS SELECT t.id, t.mf_id, s.bc_id, `', DATABASE(), '`.get_rappel(s.suivi_type, s.frequence_rappel, s.unite_rappel, `', DATABASE(),
  '`.get_echeance(s.frequence, s.unite, t.date, t.date_reelle, NULL)) AS date_rappel FROM syvorio_gestion.suivi_date t JOIN syvorio_gestion.suivi s ON s.id = t.suivi_id');


-- ---------------------------------------------------------------------------
-- Presence and badges
-- ---------------------------------------------------------------------------


-- ---------------------------------------------------------------------------
-- Contracts, billing, educators and reports
-- ---------------------------------------------------------------------------


-- ---------------------------------------------------------------------------
-- Documents, mail and CRM tickets
-- ---------------------------------------------------------------------------

-- The CRM's tickets, their details and votes, and the mail subscriptions: the same columns as here.
CREATE TABLE IF NOT EXISTS crm_syvorio.jira LIKE jira;
CREATE TABLE IF NOT EXISTS crm_syvorio.jira_detail LIKE jira_detail;
CREATE TABLE IF NOT EXISTS crm_syvorio.jira_vote LIKE jira_vote;
CREATE TABLE IF NOT EXISTS crm_syvorio.email_abonnement LIKE email_abonnement;

-- The editions' persons and BCs, as the CRM ticket list and the CRM recipients look them up (syvorio_gestion's are
-- made with the follow-ups above).
CREATE DATABASE IF NOT EXISTS syvorio_cpe;
CREATE DATABASE IF NOT EXISTS syvorio_groupe;
CREATE DATABASE IF NOT EXISTS syvorio_rsg;
CREATE TABLE IF NOT EXISTS syvorio_cpe.personne (`id` VARCHAR(64) NOT NULL, `nom` VARCHAR(255) NULL, `prenom` VARCHAR(255) NULL, `usager` VARCHAR(255) NULL, `telephone1` VARCHAR(30) NULL, PRIMARY KEY (`id`));
CREATE TABLE IF NOT EXISTS syvorio_groupe.personne (`id` VARCHAR(64) NOT NULL, `nom` VARCHAR(255) NULL, `prenom` VARCHAR(255) NULL, `usager` VARCHAR(255) NULL, `telephone1` VARCHAR(30) NULL, PRIMARY KEY (`id`));
CREATE TABLE IF NOT EXISTS syvorio_rsg.personne (`id` VARCHAR(64) NOT NULL, `nom` VARCHAR(255) NULL, `prenom` VARCHAR(255) NULL, `usager` VARCHAR(255) NULL, `telephone1` VARCHAR(30) NULL, PRIMARY KEY (`id`));
CREATE TABLE IF NOT EXISTS syvorio_cpe.bureau_coord (`id` INT NOT NULL, `nom` VARCHAR(255) NULL, `indicatif1` VARCHAR(3) NULL, `tel1part1` VARCHAR(3) NULL, `tel1part2` VARCHAR(4) NULL, PRIMARY KEY (`id`));
CREATE TABLE IF NOT EXISTS syvorio_groupe.bureau_coord (`id` INT NOT NULL, `nom` VARCHAR(255) NULL, `indicatif1` VARCHAR(3) NULL, `tel1part1` VARCHAR(3) NULL, `tel1part2` VARCHAR(4) NULL, PRIMARY KEY (`id`));
-- The group edition's documents, which the follow-up dates link to (SuiviDateRow.DocumentDownloadUri).
CREATE TABLE IF NOT EXISTS syvorio_groupe.documents LIKE documents;

-- The Jira database: issues, projects and their keys, components, sprints and boards.
CREATE DATABASE IF NOT EXISTS jira;
CREATE TABLE IF NOT EXISTS jira.jiraissue (`id` DECIMAL(18,0) NOT NULL, `issuenum` DECIMAL(18,0) NULL, `project` DECIMAL(18,0) NULL, `issuetype` VARCHAR(255) NULL, `issuestatus` VARCHAR(255) NULL, `created` DATETIME NULL, `description` LONGTEXT NULL, PRIMARY KEY (`id`));
CREATE TABLE IF NOT EXISTS jira.project (`id` DECIMAL(18,0) NOT NULL, `pkey` VARCHAR(255) NULL, PRIMARY KEY (`id`));
CREATE TABLE IF NOT EXISTS jira.project_key (`project_id` DECIMAL(18,0) NOT NULL, `project_key` VARCHAR(255) NOT NULL, PRIMARY KEY (`project_id`,`project_key`));
CREATE TABLE IF NOT EXISTS jira.component (`id` DECIMAL(18,0) NOT NULL, `cname` VARCHAR(255) NULL, PRIMARY KEY (`id`));
CREATE TABLE IF NOT EXISTS jira.nodeassociation (`source_node_id` DECIMAL(18,0) NOT NULL, `sink_node_id` DECIMAL(18,0) NOT NULL, `association_type` VARCHAR(60) NOT NULL, PRIMARY KEY (`source_node_id`,`sink_node_id`,`association_type`));
CREATE TABLE IF NOT EXISTS jira.customfieldvalue (`issue` DECIMAL(18,0) NULL, `customfield` DECIMAL(18,0) NULL, `stringvalue` VARCHAR(255) NULL);
CREATE TABLE IF NOT EXISTS jira.ao_60db71_sprint (`id` BIGINT NOT NULL, `name` VARCHAR(255) NULL, `started` TINYINT(1) NULL, `closed` TINYINT(1) NULL, `rapid_view_id` BIGINT NULL, PRIMARY KEY (`id`));
CREATE TABLE IF NOT EXISTS jira.ao_60db71_rapidview (`id` BIGINT NOT NULL, `name` VARCHAR(255) NULL, PRIMARY KEY (`id`));


-- ---------------------------------------------------------------------------
-- Datasets
-- ---------------------------------------------------------------------------


-- ---------------------------------------------------------------------------
-- Simple loads
-- ---------------------------------------------------------------------------
