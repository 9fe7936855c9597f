-- Example data: DNN's users, roles and the module on each example tab, then the gallery's categories, galleries and media.
INSERT INTO users VALUES (1, 'alice', false), (2, 'bob', false);
INSERT INTO roles VALUES (1, 0, 'Administrators'), (2, 0, 'Registered Users'), (3, 0, 'Members'), (4, 0, 'Uploaders');
INSERT INTO userroles VALUES (1, 2), (1, 3), (2, 2), (2, 4);
-- tab 1 plain gallery, 2 hidden gallery, 3 blog integration, 4 nested by category, 5 nested by list,
-- 6 Social Media Box, 7 PhotoSwipe, 8 a gallery of portal 1, which disables sharing buttons, 9 a module without a settings file,
-- 11 and 12 the third-party lightboxes lb3 and lb2, 13 nested galleries of an empty list that open media in a new window.
INSERT INTO tabmodules VALUES (1, 10, 0), (2, 20, 0), (3, 30, 0), (4, 40, 0), (5, 50, 0), (6, 60, 0), (7, 70, 0), (8, 80, 1), (9, 90, 0), (11, 110, 0), (12, 120, 0), (13, 130, 0);

INSERT INTO lvg_categories VALUES (1, 0, 'Nature', 'Pictures of nature'), (2, 0, 'Travel', 'Pictures and videos of journeys'),
    (3, 1, 'Portal one', 'The second portal');
INSERT INTO lvg_galleries VALUES (1, 0, 1, 'Colours', 'Five colours', 1), (2, 0, 1, 'Members only', 'Seen by members', 2),
    (3, 0, 2, 'Videos', 'Videos and music', 3), (4, 0, 2, 'Blog pictures', 'Pictures of a blog post', 4), (5, 0, 1, 'Sunsets', 'Evening skies', 5),
    (6, 1, 3, 'Shared nowhere', 'A gallery of portal 1', 1);
INSERT INTO lvg_gallery_roles VALUES (1, 'All Users'), (2, 'Members'), (3, 'All Users'), (4, 'All Users'), (5, 'All Users'), (6, 'All Users');
INSERT INTO lvg_media (media_id, gallery_id, media_type, content, thumb, preview_thumb, picture, title, description, pool_name,
    uploader_user_id, date_uploaded, dimensions, poster_url, sort_order) VALUES
    (1, 1, 'Image', '/Portals/0/LanraVexGallery/red.jpg', 'red.jpg', '/Portals/0/LanraVexGallery/red.jpg', NULL, 'Red', 'A red picture', NULL, 1, '2026-01-05 10:00', NULL, NULL, 1),
    (2, 1, 'Image', '/Portals/0/LanraVexGallery/green.jpg', 'green.jpg', '/Portals/0/LanraVexGallery/green.jpg', NULL, 'Green', 'A green picture', NULL, 1, '2026-01-06 10:00', NULL, NULL, 2),
    (3, 1, 'Image', '/Portals/0/LanraVexGallery/blue.jpg', 'blue.jpg', '/Portals/0/LanraVexGallery/blue.jpg', NULL, 'Blue', 'A blue picture', NULL, 2, '2026-01-07 10:00', NULL, NULL, 3),
    (4, 1, 'Image', '/Portals/0/LanraVexGallery/orange.jpg', 'orange.jpg', '/Portals/0/LanraVexGallery/orange.jpg', NULL, 'Orange', 'An orange picture', NULL, 2, '2026-01-08 10:00', NULL, NULL, 4),
    (5, 1, 'Image', '/Portals/0/LanraVexGallery/purple.jpg', 'purple.jpg', '/Portals/0/LanraVexGallery/purple.jpg', NULL, 'Purple', 'A purple picture', NULL, 1, '2026-01-09 10:00', NULL, NULL, 5),
    (6, 2, 'Image', '/Portals/0/LanraVexGallery/teal.jpg', 'teal.jpg', '', NULL, 'Teal', 'For members', NULL, 1, '2026-02-01 10:00', NULL, NULL, 1),
    (7, 3, 'Image', '/Portals/0/LanraVexGallery/navy.jpg', 'navy.jpg', '/Portals/0/LanraVexGallery/navy.jpg', NULL, 'Harbour', 'A harbour at night', NULL, 2, '2026-03-01 10:00', NULL, NULL, 1),
    (8, 3, 'Video', '/Portals/0/LanraVexGallery/clip.mp4', 'gray.jpg', '', '/Portals/0/LanraVexGallery/gray.jpg', 'Clip', 'A short clip', NULL, 2, '2026-03-02 10:00', '640x360', NULL, 2),
    (9, 3, 'EmbedVideo', 'https://www.youtube.com/watch?v=dQw4w9WgXcQ&width=560&height=315', 'gray.jpg', '', '/Portals/0/LanraVexGallery/gray.jpg', 'On YouTube', 'A YouTube video', 'YouTube', 1, '2026-03-03 10:00', '560x315', 'https://www.youtube.com/watch?v=dQw4w9WgXcQ', 3),
    (10, 3, 'EmbedVideo', 'https://vimeo.com/76979871', 'gray.jpg', '', '/Portals/0/LanraVexGallery/gray.jpg', 'On Vimeo: the </script> tag', 'A Vimeo video', 'Vimeo', 1, '2026-03-04 10:00', NULL, 'https://vimeo.com/76979871', 4),
    (11, 3, 'EmbedVideo', 'https://example.org/no-video-here', 'gray.jpg', '', '/Portals/0/LanraVexGallery/gray.jpg', 'Broken', 'A URL without a video', 'Other', 1, '2026-03-05 10:00', NULL, 'https://example.org/no-video-here', 5),
    (12, 3, 'Music', '/Portals/0/LanraVexGallery/song.mp3', 'gray.jpg', '', '/Portals/0/LanraVexGallery/gray.jpg', 'Song', 'A song', NULL, 2, '2026-03-06 10:00', NULL, NULL, 6),
    (13, 4, 'Image', '/Portals/0/LanraVexGallery/teal.jpg', 'teal.jpg', '', NULL, 'Post picture', 'From the blog post', NULL, 1, '2026-04-01 10:00', NULL, NULL, 1),
    (14, 5, 'Image', '/Portals/0/LanraVexGallery/orange.jpg', 'orange.jpg', '', NULL, 'Sunset', 'An orange sky', NULL, 1, '2026-05-01 10:00', NULL, NULL, 1),
    (15, 6, 'Image', '/Portals/0/LanraVexGallery/blue.jpg', 'blue.jpg', '', NULL, 'Blue sea', 'Sea in portal 1', NULL, 1, '2026-06-01 10:00', NULL, NULL, 1);
INSERT INTO lvg_localized VALUES ('M', 1, 'de-DE', 'Rot', 'Ein rotes Bild'), ('M', 2, 'de-DE', 'Grün', NULL),
    ('G', 1, 'de-DE', 'Farben', 'Fünf Farben'), ('C', 1, 'de-DE', 'Natur', 'Bilder der Natur');
INSERT INTO lvg_ratings VALUES (1, 1, 4), (1, 2, 2), (7, 1, 5);
INSERT INTO lvg_upload_roles VALUES (0, 40, 'Uploaders'), (0, 50, 'Uploaders');
INSERT INTO lvg_approve_roles VALUES (40, 'Members'), (50, 'Members');
INSERT INTO lvg_portal_settings VALUES (0, false), (1, true);
INSERT INTO lvg_blog_map (portal_id, module_id, query_key, gallery_id) VALUES (0, 30, 'hello-world', 4);
INSERT INTO lvg_smblite_settings VALUES (0, 10, true, true, true, false, false, true, 'slow'), (0, 70, true, true, true, false, false, false, 'fast'),
    (1, 80, true, true, true, true, true, true, 'fast');
INSERT INTO lvg_smb_settings VALUES (0, 60, true, true, true, true, false, false, false, 'Members');
