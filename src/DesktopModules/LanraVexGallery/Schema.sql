-- LanraVexGallery schema (PostgreSQL). Role names are DNN's; a user's roles come from DNN's roles and userroles.
DROP TABLE IF EXISTS lvg_blog_map, lvg_portal_settings, lvg_smb_settings, lvg_smblite_settings, lvg_approve_roles,
    lvg_upload_roles, lvg_gallery_roles, lvg_ratings, lvg_localized, lvg_media, lvg_galleries, lvg_categories;
CREATE TABLE lvg_categories (category_id int PRIMARY KEY, portal_id int NOT NULL, title varchar(200) NOT NULL, description text);
CREATE TABLE lvg_galleries (gallery_id int PRIMARY KEY, portal_id int NOT NULL, category_id int NOT NULL REFERENCES lvg_categories,
    title varchar(200) NOT NULL, description text, sort_order int NOT NULL DEFAULT 0);
CREATE TABLE lvg_media (media_id int PRIMARY KEY, gallery_id int NOT NULL REFERENCES lvg_galleries,
    media_type varchar(20) NOT NULL,            -- Image, Music, Video, EmbedVideo
    content varchar(500) NOT NULL,              -- the file, or the video service's URL
    thumb varchar(200),                         -- thumbnail file name in the module's CacheData folder
    preview_thumb varchar(500) NOT NULL DEFAULT '', -- high resolution file offered for download
    picture varchar(500),                       -- picture of media other than images
    title varchar(200), description text, pool_name varchar(50), uploader_user_id int NOT NULL DEFAULT -1,
    date_uploaded timestamp, parent_journal_id int, dimensions varchar(50), poster_url varchar(500),
    sort_order int NOT NULL DEFAULT 0);
-- Localized titles and descriptions: kind 'M' media, 'G' gallery, 'C' category.
CREATE TABLE lvg_localized (kind char(1) NOT NULL, item_id int NOT NULL, locale varchar(10) NOT NULL, title varchar(200), description text,
    PRIMARY KEY (kind, item_id, locale));
CREATE TABLE lvg_ratings (media_id int REFERENCES lvg_media, user_id int NOT NULL, rating int NOT NULL, PRIMARY KEY (media_id, user_id));
CREATE TABLE lvg_gallery_roles (gallery_id int REFERENCES lvg_galleries, role_name varchar(100) NOT NULL, PRIMARY KEY (gallery_id, role_name));
CREATE TABLE lvg_upload_roles (portal_id int NOT NULL, module_id int NOT NULL, role_name varchar(100) NOT NULL);
CREATE TABLE lvg_approve_roles (module_id int NOT NULL, role_name varchar(100) NOT NULL);
CREATE TABLE lvg_portal_settings (portal_id int PRIMARY KEY, disable_sharing_buttons boolean NOT NULL DEFAULT false);
CREATE TABLE lvg_blog_map (map_id serial PRIMARY KEY, portal_id int NOT NULL, module_id int NOT NULL, query_key varchar(200) NOT NULL,
    gallery_id int NOT NULL REFERENCES lvg_galleries);
CREATE TABLE lvg_smblite_settings (portal_id int NOT NULL, module_id int PRIMARY KEY, show_title boolean NOT NULL, show_facebook boolean NOT NULL,
    show_twitter boolean NOT NULL, show_googleplus boolean NOT NULL, show_linkedin boolean NOT NULL, show_pinterest boolean NOT NULL,
    wrapper_resize_duration varchar(10) NOT NULL);
CREATE TABLE lvg_smb_settings (portal_id int NOT NULL, module_id int PRIMARY KEY, show_title boolean NOT NULL, show_description boolean NOT NULL,
    show_uploader_info boolean NOT NULL, show_twitter boolean NOT NULL, show_googleplus boolean NOT NULL, show_linkedin boolean NOT NULL,
    show_pinterest boolean NOT NULL, download_roles varchar(500) NOT NULL DEFAULT '');
